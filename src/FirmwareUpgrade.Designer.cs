namespace FirmwareUpdateBELMENIA100
{
    partial class FirmwareUpgrade
    {
        /// <summary>
        /// Variável de designer necessária.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Limpar os recursos que estão sendo usados.
        /// </summary>
        /// <param name="disposing">true se for necessário descartar os recursos gerenciados; caso contrário, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código gerado pelo Windows Form Designer

        /// <summary>
        /// Método necessário para suporte ao Designer - não modifique
        /// o conteúdo deste método com o editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbPorta = new System.Windows.Forms.Label();
            this.cbPorta = new System.Windows.Forms.ComboBox();
            this.btAtualizar = new System.Windows.Forms.Button();
            this.lbNumeroSerie = new System.Windows.Forms.Label();
            this.lbModelo = new System.Windows.Forms.Label();
            this.lbVersaoFW = new System.Windows.Forms.Label();
            this.lbArquivo = new System.Windows.Forms.Label();
            this.pbPacotes = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // lbPorta
            // 
            this.lbPorta.AutoSize = true;
            this.lbPorta.Location = new System.Drawing.Point(12, 15);
            this.lbPorta.Name = "lbPorta";
            this.lbPorta.Text = "Porta serial:";
            // 
            // cbPorta
            // 
            this.cbPorta.Location = new System.Drawing.Point(90, 12);
            this.cbPorta.Name = "cbPorta";
            this.cbPorta.Size = new System.Drawing.Size(200, 21);
            this.cbPorta.TabIndex = 0;
            // 
            // btAtualizar
            // 
            this.btAtualizar.Location = new System.Drawing.Point(300, 10);
            this.btAtualizar.Name = "btAtualizar";
            this.btAtualizar.Size = new System.Drawing.Size(120, 25);
            this.btAtualizar.TabIndex = 1;
            this.btAtualizar.Text = "Atualizar Firmware";
            this.btAtualizar.Click += new System.EventHandler(this.btAtualizar_Click);
            // 
            // lbNumeroSerie
            // 
            this.lbNumeroSerie.AutoSize = true;
            this.lbNumeroSerie.Location = new System.Drawing.Point(12, 50);
            this.lbNumeroSerie.Name = "lbNumeroSerie";
            this.lbNumeroSerie.Text = "Número de série:";
            // 
            // lbModelo
            // 
            this.lbModelo.AutoSize = true;
            this.lbModelo.Location = new System.Drawing.Point(12, 75);
            this.lbModelo.Name = "lbModelo";
            this.lbModelo.Text = "Modelo:";
            // 
            // lbVersaoFW
            // 
            this.lbVersaoFW.AutoSize = true;
            this.lbVersaoFW.Location = new System.Drawing.Point(12, 100);
            this.lbVersaoFW.Name = "lbVersaoFW";
            this.lbVersaoFW.Text = "Versão do firmware:";
            // 
            // lbArquivo
            // 
            this.lbArquivo.AutoSize = true;
            this.lbArquivo.Location = new System.Drawing.Point(12, 125);
            this.lbArquivo.Name = "lbArquivo";
            this.lbArquivo.Text = "Arquivo:";
            // 
            // pbPacotes
            // 
            this.pbPacotes.Location = new System.Drawing.Point(12, 155);
            this.pbPacotes.Name = "pbPacotes";
            this.pbPacotes.Size = new System.Drawing.Size(408, 23);
            // 
            // FirmwareUpgrade
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(432, 190);
            this.Controls.Add(this.lbPorta);
            this.Controls.Add(this.cbPorta);
            this.Controls.Add(this.btAtualizar);
            this.Controls.Add(this.lbNumeroSerie);
            this.Controls.Add(this.lbModelo);
            this.Controls.Add(this.lbVersaoFW);
            this.Controls.Add(this.lbArquivo);
            this.Controls.Add(this.pbPacotes);
            this.Name = "FirmwareUpgrade";
            this.Text = "Atualização de Firmware";
            this.Shown += new System.EventHandler(this.FirmwareUpgrade_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lbPorta;
        private System.Windows.Forms.ComboBox cbPorta;
        private System.Windows.Forms.Button btAtualizar;
        private System.Windows.Forms.Label lbNumeroSerie;
        private System.Windows.Forms.Label lbModelo;
        private System.Windows.Forms.Label lbVersaoFW;
        private System.Windows.Forms.Label lbArquivo;
        private System.Windows.Forms.ProgressBar pbPacotes;
    }
}
