/*
 * Declares two record classes with overlapping field names. Ctk is a plain property bag with no
 * attributes. CtkExcell binds each property to a worksheet header through LinqToExcel's
 * ExcelColumn attribute, and every header string equals its property name. Neither class has
 * logic: dates such as Ngay_Ct and Ngay_VAT stay as text, and amounts are doubles.
 */
using System;
using LinqToExcel;
using LinqToExcel.Attributes;

namespace NorroLix
{
    /// <summary>
    /// Ctk has Stt, Ma_DvCs, Kieu_Ct, Nh_Ct and UserName, which CtkExcell lacks, and it uses
    /// TTien_Nt and TTien in place of CtkExcell's Tien_Nt and Tien.
    /// </summary>
    public class Ctk
    {
        public String Stt { get; set; }
        public String Ma_DvCs { get; set; }
        public String Ma_Ct { get; set; }
        public String Kieu_Ct { get; set; }
        public String Nh_Ct { get; set; }
        public String So_Ct { get; set; }
        public String Ngay_Ct { get; set; }
        public String Ma_Dt { get; set; }
        public String Ong_Ba { get; set; }
        public String Dia_Chi { get; set; }
        public String Dien_Giai0 { get; set; }
        public String Ma_Tte { get; set; }
        public String Ma_Hd { get; set; }
        public String Ma_Bp { get; set; }
        public Double TTien_Nt { get; set; }
        public Double TTien { get; set; }
        public String UserName { get; set; }
        public String Ngay_VAT { get; set; }
        public String So_VAT { get; set; }
        public String Ky_Hieu { get; set; }

    }

    /// <summary>
    /// CtkExcell adds Tk_No, Tk_Co, Tien_Nt, Tien, Ma_Sp, Ma_Km and Dien_Giai. All of these except
    /// Tk_No and Tk_Co also appear on Ctk0, which instead has a single Tk plus No_Co.
    /// </summary>
    public class CtkExcell
    {
        /// <summary>
        /// The sheet must carry this exact header text, because the attribute string rather than
        /// the property name decides which column is read.
        /// </summary>
        [ExcelColumn("Ma_Ct")]
        public String Ma_Ct { get; set; }
        [ExcelColumn("Ngay_Ct")]
        public String Ngay_Ct { get; set; }
        [ExcelColumn("So_Ct")]
        public String So_Ct { get; set; }
        [ExcelColumn("Ma_Tte")]
        public String Ma_Tte { get; set; }
        [ExcelColumn("Ma_Hd")]
        public String Ma_Hd { get; set; }
        [ExcelColumn("Ma_Bp")]
        public String Ma_Bp { get; set; }
        [ExcelColumn("Ma_Dt")]
        public String Ma_Dt { get; set; }
        [ExcelColumn("Ong_Ba")]
        public String Ong_Ba { get; set; }
        [ExcelColumn("Dia_Chi")]
        public String Dia_Chi { get; set; }
        [ExcelColumn("Dien_Giai0")]
        public String Dien_Giai0 { get; set; }
        [ExcelColumn("Tk_No")]
        public String Tk_No { get; set; }
        [ExcelColumn("Tk_Co")]
        public String Tk_Co { get; set; }
        [ExcelColumn("Tien_Nt")]
        public Double Tien_Nt { get; set; }
        [ExcelColumn("Tien")]
        public Double Tien { get; set; }
        [ExcelColumn("Ma_Sp")]
        public String Ma_Sp { get; set; }
        [ExcelColumn("Ma_Km")]
        public String Ma_Km { get; set; }
        [ExcelColumn("Dien_Giai")]
        public String Dien_Giai { get; set; }
        [ExcelColumn("Ngay_VAT")]
        public String Ngay_VAT { get; set; }
        [ExcelColumn("So_VAT")]
        public String So_VAT { get; set; }
        [ExcelColumn("Ky_Hieu")]
        public String Ky_Hieu { get; set; }

        

        
    }
}
