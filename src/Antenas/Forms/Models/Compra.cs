/*
 * Mutable purchase result holding a TipoEstado, error text, token, a DateTime and a separate long
 * tick field, signature, raw data, an acknowledgement flag and a retry count.
 */
using Antenas.Forms.Interfaces;
using System;

namespace Antenas.Forms.Models
{
    public class Compra
    {
        public TipoEstado Estado { get; set; }
        public string Error { get; set; }
        public string Token { get; set; }
        public DateTime Fecha { get; set; }
        public long FechaTicks { get; set; }
        public string Signature { get; set; }
        public string Data { get; set; }
        public bool Acusada { get; set; }
        public int NumReintentos { get; set; }
    }
}
