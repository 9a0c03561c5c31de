// Configura o log4net a partir da seção log4net do arquivo de configuração do programa
[assembly: log4net.Config.XmlConfigurator]
