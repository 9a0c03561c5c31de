/*
 * Computes a configurable CRC of up to 32 bits over a byte array, one bit at a time. The setters
 * store the order, polynomial, initial value, final XOR and reflection flags, and each one marks a
 * flag when its input is accepted. setOrder must run first because the other value checks use the
 * mask it derives. setDirect must follow order, polynom and crcinit because it converts the
 * initial value using them. CalculaCRC computes only once every flag is set, and errors are shown
 * in a message box instead of reaching the caller.
 */
using System;
using System.Windows.Forms;

namespace FirmwareUpdateBELMENIA100
{
    class CRC
    {
        #region Variáveis comuns

        //Variáveis comuns
        int order;
        ulong polynom;
        ulong crcinit;
        ulong crcxor;
        int refin;
        int refout;

        //Variáveis de verificação de inputs
        Boolean bVerificacao_de_confi_order = false;
        Boolean bVerificacao_de_confi_polynom = false;
        Boolean bVerificacao_de_confi_crcinit = false;
        Boolean bVerificacao_de_confi_crcxor = false;
        Boolean bVerificacao_de_confi_refin = false;
        Boolean bVerificacao_de_confi_refout = false;
        Boolean bVerificacao_de_confi_direct = false;
        #endregion
        #region Variáveis NF Lib

        /// <summary>
        /// Set by setOrder: crcmask keeps the low order bits and crchighbit is the top bit of that
        /// width.
        /// </summary>
        ulong crcmask;
        ulong crchighbit;
        /// <summary>
        /// setDirect fills both forms, and crcbitbybit starts its register from crcinit_nondirect.
        /// </summary>
        ulong crcinit_direct;
        ulong crcinit_nondirect;
        #endregion

        #region Métodos
        #region Métodos de confirgurações

        public void setOrder(int x)//Input order
        {
            try
            {

                // A rejected order is only shown in a message box, so the flag stays false and the
                // previous mask is kept.
                if (x < 1 || x > 32)
                {

                    throw new InvalidOperationException("Invalid order, it must be between 1..32.");

                }
                else
                {

                    order = x;

                    // For order 16 the mask is ((0x8000 - 1) << 1) | 1 = 0xFFFF and the high bit
                    // is 0x8000.
                    crcmask = ((((ulong)1 << (order - 1)) - 1) << 1) | 1;
                    crchighbit = ((ulong)1 << (order - 1));

                    bVerificacao_de_confi_order = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erro: " + ex.Message, "Atenção CRC");
            }
        }

        public void setPolynom(ulong x)//Input polynom
        {

            try
            {

                // Rejects any bit above the order width. Before setOrder has run the mask is 0, so
                // only 0 passes this check and the ones below.
                if (x != (x & crcmask))
                {
                    throw new InvalidOperationException("Invalid polynom.");

                }
                else
                {

                    polynom = x;

                    bVerificacao_de_confi_polynom = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erro: " + ex.Message, "Atenção CRC");
            }
        }

        public void setCrcinit(ulong x)//Input CRCinit
        {
            try
            {
                if (x != (x & crcmask))
                {

                    throw new InvalidOperationException("Invalid crcinit.");

                }
                else
                {

                    crcinit = x;

                    bVerificacao_de_confi_crcinit = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erro: " + ex.Message, "Atenção CRC");
            }
        }

        public void setCrcxor(ulong x)//Input CRCxor
        {
            try
            {

                if (x != (x & crcmask))
                {

                    throw new InvalidOperationException("Invalid crcxor.");

                }
                else
                {

                    crcxor = x;

                    bVerificacao_de_confi_crcxor = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erro: " + ex.Message, "Atenção CRC");
            }
        }

        public void setRefin(int x)//Input refin
        {

            refin = x;

            bVerificacao_de_confi_refin = true;
        }

        public void setRefout(int x)//Input refout
        {

            refout = x;

            bVerificacao_de_confi_refout = true;
        }

        /// <summary>
        /// Reads the current order, polynom and crcinit without checking their flags.
        /// </summary>
        public void setDirect(bool direct)//Setando se a função é direta ou não
        {

            int i;
            ulong j;

            // crcinit is taken as the nondirect value, and shifting it order times through the
            // polynomial gives the direct one. A crcinit of 0 stays 0 in both forms.
            if (direct == false)
            {

                crcinit_nondirect = crcinit;

                j = crcinit;

                for (i = 0; i < order; i++)
                {

                    ulong bit = j & crchighbit;

                    j <<= 1;

                    if (Convert.ToBoolean(bit))
                    {

                        j ^= polynom;
                    }
                }

                j &= crcmask;

                crcinit_direct = j;

            }
            else
            {

                // crcinit is taken as direct. Each step XORs the polynomial when the low bit is
                // set, shifts right and puts the dropped bit back at the top, running the forward
                // shift in reverse.
                crcinit_direct = crcinit;

                j = crcinit;

                for (i = 0; i < order; i++)
                {

                    ulong bit = j & 1;

                    if (Convert.ToBoolean(j & 1))
                    {

                        j ^= polynom;
                    }
                    j >>= 1;

                    if (Convert.ToBoolean(bit))
                    {

                        j |= crchighbit;

                    }
                }

                crcinit_nondirect = j;

            }

            bVerificacao_de_confi_direct = true;
        }
        #endregion
        #region Métodos de uso

        public ulong CalculaCRC(byte[] value)// bytes to be evaluated to return a crc
        {
            try
            {

                // A null array also ends in the catch. Both failures return 0, which cannot be
                // told apart from a real CRC of 0.
                if (bVerificacao_de_confi_order == true && bVerificacao_de_confi_polynom == true && bVerificacao_de_confi_direct == true && bVerificacao_de_confi_crcinit == true && bVerificacao_de_confi_crcxor == true && bVerificacao_de_confi_refin == true && bVerificacao_de_confi_refout == true)
                {

                    return crcbitbybit(value, Convert.ToUInt64(value.Length));

                }
                else
                {

                    throw new InvalidOperationException("CRC não configurado");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erro: " + ex.Message, "Atenção CRC");
                return 0;
            }
        }

        private ulong crcbitbybit(byte[] p, ulong len) // returns the CRC
        {

            ulong i, j, c;
            ulong crc = crcinit_nondirect;

            // Bits enter at bit 0, most significant first. The polynomial is XORed in whenever the
            // bit leaving at crchighbit was set. The register is not masked inside this loop, so
            // any bits above the width are removed only by the final mask.
            for (i = 0; i < len; i++)
            {

                c = (ulong)p[i];

                if (Convert.ToBoolean(refin))
                {

                    c = reflect(c, 8);
                }

                for (j = 0x80; Convert.ToBoolean(j); j >>= 1)
                {

                    ulong bit = crc & crchighbit;

                    crc <<= 1;

                    if (Convert.ToBoolean(c & j))
                    {

                        crc |= 1;

                    }
                    if (Convert.ToBoolean(bit))
                    {

                        crc ^= polynom;
                    }
                }
            }

            // Feeds order zero bits after the message so that the last message bits also pass
            // through the division, which is 16 more shifts for order 16.
            for (i = 0; i < Convert.ToUInt32(order); i++)
            {

                ulong bit = crc & crchighbit;

                crc <<= 1;

                if (Convert.ToBoolean(bit))
                {

                    crc ^= polynom;
                }
            }

            if (Convert.ToBoolean(refout))
            {

                crc = reflect(crc, order);
            }


            // Reflection comes before the final XOR, and the mask then trims the result to order
            // bits.
            crc ^= crcxor;
            crc &= crcmask;

            return crc;
        }

        /// <summary>
        /// Reverses the low bitnum bits and drops the rest, so reflect(0x01, 8) gives 0x80.
        /// </summary>
        ulong reflect(ulong crc, int bitnum)
        {
            ulong i, j = 1, crcout = 0;

            for (i = (ulong)1 << (bitnum - 1); Convert.ToBoolean(i); i >>= 1)
            {

                if (Convert.ToBoolean(crc & i))
                {

                    crcout |= j;

                }
                j <<= 1;
            }

            return crcout;
        }
        #endregion
        #endregion
    }
}
