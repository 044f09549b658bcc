/*
 * A plain property bag with no attributes or logic. It carries Ma_DvCs and Stt as text, the dates
 * Ngay_Ct0 and Ngay_Ct as strings, and four doubles: Thue_GTGT, So_Luong, Tien and Tien3. Every
 * other field is text.
 */
using System;

namespace NorroLix
{
    public class CtVAT
    {
        public String Ma_DvCs { get; set; }
        public String Stt { get; set; }
        /// <summary>
        /// Both date fields are plain text, so their format is whatever the setter supplies, and
        /// nothing here checks it.
        /// </summary>
        public String Ngay_Ct0 { get; set; }
        public String Ngay_Ct { get; set; }
        public String So_Ct0 { get; set; }
        public String So_Seri0 { get; set; }
        public String Mau_Ct0 { get; set; }
        public String Dien_Giai { get; set; }
        public String Ghi_Chu { get; set; }
        public String Ma_DtGTGT { get; set; }
        public String Ten_DtGTGT { get; set; }
        /// <summary>
        /// VAT_Ck is text while Thue_GTGT is a double, so any arithmetic on VAT_Ck must parse it
        /// first.
        /// </summary>
        public String VAT_Ck { get; set; }
        public double Thue_GTGT { get; set; }
        public String Tk { get; set; }
        public String Tk_Du { get; set; }
        public String No_Co { get; set; }
        public double So_Luong { get; set; }
        public double Tien { get; set; }
        public double Tien3 { get; set; } 
        public String Hoa_Don { get; set; }
        public String Thue_XNK { get; set; }
        public String TSCD_CK { get; set; }
        public String Dieu_Chinh { get; set; }
        public String Hang_NLTS { get; set; }
        public String Loai_Vat { get; set; }
        public String UserName { get; set; }

    }
}
