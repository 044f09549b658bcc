/*
 * A plain property bag with no attributes or logic, holding Stt0 and Stt text plus Ma_Kho, Ma_Vt
 * and Dvt. Its amounts come in families that share a base name: He_So9, So_Luong9, Gia_Nt9, Gia9,
 * Tien_Nt9 and Tien9; the unsuffixed set; and Gia and Tien with suffixes 2, 3 and 4.
 */
using System;

namespace NorroLix
{
    public class Ctv0
    {
        public String Stt0 { get; set; }
        public String Stt { get; set; }
        public string Ma_Kho { get; set; }
        public string Ma_Vt { get; set; }
        public string Dvt { get; set; }
        public Double He_So9 { get; set; }
        public Double So_Luong9 { get; set; }
        public Double Gia_Nt9 { get; set; }
        public Double Gia9 { get; set; }
        public Double Tien_Nt9 { get; set; }
        public Double Tien9 { get; set; }
        public Double So_Luong { get; set; }
        public Double Gia_Nt { get; set; }
        public Double Gia { get; set; }
        public Double Tien_Nt { get; set; }
        public Double Tien { get; set; }
        public Double Gia_Nt2 { get; set; }
        public Double Gia2 { get; set; }
        public Double Tien_Nt2 { get; set; }
        public Double Tien2 { get; set; }
        public Double Tien_Nt3 { get; set; }
        public Double Tien3 { get; set; }
        public Double Chiet_Khau { get; set; }
        /// <summary>
        /// Gia_Tb_TT is the only string among the price and amount fields, so any numeric use must
        /// parse it.
        /// </summary>
        public String Gia_Tb_TT { get; set; }
        public Double Tien_Nt4 { get; set; }
        public Double Tien4 { get; set; }
        public String Ma_Sp { get; set; }
        public String Tk { get; set; }
        public String Tk_Du { get; set; }
        public String Tk_Du2 { get; set; }
        public String Tk_Du4 { get; set; }
    }
}
