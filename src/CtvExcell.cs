/*
 * Declares row shapes for spreadsheet import. CtvExcell, DmDt, DmVt, CdNtxt and Cdk carry
 * LinqToExcel ExcelColumn attributes that bind each property to a worksheet header cell, while Ctv
 * is a plain property bag without attributes. None of the classes holds logic: values are strings
 * or doubles, and any parsing, such as of the date text fields, happens outside them. The header
 * text in each attribute, not the property name, is what the sheet must contain, so renaming a
 * property leaves the binding intact but editing an attribute string changes which column is read.
 */
using System;
using System.Data.SqlClient;
using LinqToExcel;
using LinqToExcel.Attributes;
using System.Windows.Forms;

namespace NorroLix
{
    /// <summary>
    /// Ctv carries Ma_DvCs and Stt with header-style fields. Its TTien_Nt and TTien families, with
    /// suffixes 0, 2, 3 and 4, share their 2, 3 and 4 suffixes with the Tien_Nt and Tien fields of
    /// Ctv0.
    /// </summary>
    public class Ctv
    {
        public String Ma_DvCs { get; set; }
        public String Stt { get; set; }
        public String Ma_Ct { get; set; }
        public String Nh_Ct { get; set; }
        public String Kieu_Ct { get; set; }
        public String Ngay_Ct { get; set; }
        public String So_Ct { get; set; }
        /// <summary>
        /// This property is spelled Ma_HD, while CtvExcell uses Ma_Hd, so code that copies by
        /// property name must match the case.
        /// </summary>
        public String Ma_HD { get; set; }
        public String Ma_Dt { get; set; }
        public String Ong_Ba { get; set; }
        public String Dia_Chi { get; set; }
        public String Dien_Giai0 { get; set; }
        public String Ma_Bp { get; set; }
        public String Ma_Nx { get; set; }
        public String Ma_Km { get; set; }
        public String Ma_KhoN { get; set; }
        public Double TTien_Nt { get; set; }
        public Double TTien_Nt0 { get; set; }
        public Double TTien_Nt2 { get; set; }
        public Double TTien_Nt3 { get; set; }
        public Double TTien_Nt4 { get; set; }
        public Double TTien { get; set; }
        public Double TTien0 { get; set; }
        public Double TTien2 { get; set; }
        public Double TTien3 { get; set; }
        public Double TTien4 { get; set; }
        public Double Thue_GTGT { get; set; }
        public String Ma_Tte { get; set; }
        public String Loai_Ck { get; set; }
        public String UserName { get; set; }
        public String Tk { get; set; }
        public String Tk2 { get; set; }
        public String Tk3 { get; set; }
        public String Tk_Du3 { get; set; }
        public String Tk4 { get; set; }
        public String Ngay_Ct0 { get; set; }
        public String So_Ct0 { get; set; }
        public String So_Seri0 { get; set; }
        /// <summary>
        /// Gia_Thue is text, not a double like Thue_GTGT.
        /// </summary>
        public String Gia_Thue { get; set; }

    }

    /// <summary>
    /// CtvExcell reads one sheet row that mixes names found on Ctv (Ma_Ct, Ma_KhoN, Ngay_Ct, So_Ct,
    /// Ma_Tte, Ma_Nx, Ma_Km) with names found on Ctv0 (Ma_Kho, Ma_Vt, Dvt, So_Luong, Tk_Du, Tk_Du2,
    /// Ma_Sp). It also has VAT columns that match CtkExcell's Ngay_VAT, So_VAT and Ky_Hieu.
    /// </summary>
    public class CtvExcell
    {
        [ExcelColumn("Ma_Ct")]
        public String Ma_Ct { get; set; }
        [ExcelColumn("Ma_KhoN")]
        public String Ma_KhoN { get; set; }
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
        [ExcelColumn("Dien_Giai")]
        public String Dien_Giai { get; set; }
        [ExcelColumn("Ma_Km")]
        public String Ma_Km { get; set; }
        [ExcelColumn("Ma_Nx")]
        public String Ma_Nx { get; set; }
        [ExcelColumn("Tk")]
        public String Tk { get; set; }
        [ExcelColumn("Ma_Vt")]
        public String Ma_Vt { get; set; }
        [ExcelColumn("Ten_Vt")]
        public String Ten_Vt { get; set; }
        [ExcelColumn("Dvt")]
        public String Dvt { get; set; }
        [ExcelColumn("Tk_Du")]
        public String Tk_Du { get; set; }
        [ExcelColumn("Tk_Du2")]
        public String Tk_Du2 { get; set; }
        [ExcelColumn("Ma_Kho")]
        public String Ma_Kho { get; set; }
        [ExcelColumn("Ma_Sp")]
        public String Ma_Sp { get; set; }
        /// <summary>
        /// So_Luong, Don_Gia and Thanh_Tien are read as separate columns, and nothing here checks
        /// that Thanh_Tien equals So_Luong times Don_Gia.
        /// </summary>
        [ExcelColumn("So_Luong")]
        public Double So_Luong { get; set; }
        [ExcelColumn("Don_Gia")]
        public Double Don_Gia { get; set; }
        [ExcelColumn("Thanh_Tien")]
        public Double Thanh_Tien { get; set; }
        [ExcelColumn("Tien_Ck")]
        public Double Tien_Ck { get; set; }
        [ExcelColumn("Tien_Thue")]
        public Double Tien_Thue { get; set; }
        [ExcelColumn("Thue_GTGT")]
        public Double Thue_GTGT { get; set; }
        /// <summary>
        /// Tk_VAT and Tk_Du_VAT are text columns distinct from the line's Tk and Tk_Du.
        /// </summary>
        [ExcelColumn("Tk_VAT")]
        public String Tk_VAT { get; set; }
        [ExcelColumn("Tk_Du_VAT")]
        public String Tk_Du_VAT { get; set; }
        [ExcelColumn("Ngay_VAT")]
        public String Ngay_VAT { get; set; }
        [ExcelColumn("So_VAT")]
        public String So_VAT { get; set; }
        [ExcelColumn("Ky_Hieu")]
        public String Ky_Hieu { get; set; }
       

        

        
    }


    /// <summary>
    /// DmDt reads sheet columns Ma_Dt through Phan_Loai. Han_Tt is its only double; every other
    /// column, including Phone and Ms_Thue, is read as a string.
    /// </summary>
    public class DmDt
    {
        [ExcelColumn("Ma_Dt")]
        public string Ma_Dt { get; set; }
        [ExcelColumn("Ten_Dt")]
        public string Ten_Dt { get; set; }
        [ExcelColumn("Dia_Chi")]
        public string Dia_Chi { get; set; }
        [ExcelColumn("Doi_Tac")]
        public string Doi_Tac { get; set; }
        [ExcelColumn("Tk_Nh")]
        public string Tk_Nh { get; set; }
        /// <summary>
        /// The header bound here is spelled Ten_Nk, not Ten_Nh, so the worksheet must use exactly
        /// that text for Ten_Nh to be filled.
        /// </summary>
        [ExcelColumn("Ten_Nk")]
        public string Ten_Nh { get; set; }
        [ExcelColumn("Phone")]
        public string Phone { get; set; }
        [ExcelColumn("Ms_Thue")]
        public string Ms_Thue { get; set; }
        [ExcelColumn("Han_Tt")]
        public Double Han_Tt { get; set; }
        [ExcelColumn("Ma_Nh_Dt")]
        public string Ma_Nh_Dt { get; set; }
        [ExcelColumn("Dinh_Chi")]
        public string Dinh_Chi { get; set; }
        [ExcelColumn("Phan_Loai")]
        public string Phan_Loai { get; set; }
        
    }


    /// <summary>
    /// DmVt has a base Dvt plus three unit and factor pairs (Dvt0 with He_So0, Dvt1 with He_So1,
    /// Dvt2 with He_So2), each factor read as a double. The Tk_Vt, Tk_Gv, Tk_Dt, Tk_Ck and Tk_HBTL
    /// columns are text.
    /// </summary>
    public class DmVt
    {
        [ExcelColumn("Ma_Vt")]
        public string Ma_Vt { get; set; }
        [ExcelColumn("Ten_Vt")]
        public string Ten_Vt { get; set; }
        [ExcelColumn("Dvt")]
        public string Dvt { get; set; }
        [ExcelColumn("Dvt0")]
        public string Dvt0 { get; set; }
        [ExcelColumn("He_So0")]
        public Double He_So0 { get; set; }
        [ExcelColumn("Dvt1")]
        public string Dvt1 { get; set; }
        [ExcelColumn("He_So1")]
        public Double He_So1 { get; set; }
        [ExcelColumn("Dvt2")]
        public string Dvt2 { get; set; }
        [ExcelColumn("He_So2")]
        public Double He_So2 { get; set; }
        [ExcelColumn("Dinh_Chi")]
        public string Dinh_Chi { get; set; }
        [ExcelColumn("Loai_Vt")]
        public string Loai_Vt { get; set; }
        [ExcelColumn("Tk_Vt")]
        public string Tk_Vt { get; set; }
        [ExcelColumn("Tk_Gv")]
        public string Tk_Gv { get; set; }
        [ExcelColumn("Tk_Dt")]
        public string Tk_Dt { get; set; }
        [ExcelColumn("Tk_Ck")]
        public string Tk_Ck { get; set; }
        [ExcelColumn("Tk_HBTL")]
        public string Tk_HBTL { get; set; }
        [ExcelColumn("Ma_Nh_Vt")]
        public string Ma_Nh_Vt { get; set; }
        [ExcelColumn("Ma_Sp")]
        public string Ma_Sp { get; set; }
        [ExcelColumn("Phan_Loai")]
        public string Phan_Loai { get; set; }
    }

    /// <summary>
    /// CdNtxt reads Ma_Kho, Ma_Vt, Dvt, He_So, So_Luong and Thanh_Tien, with He_So, So_Luong and
    /// Thanh_Tien as doubles.
    /// </summary>
    public class CdNtxt
    {
        [ExcelColumn("Ma_Kho")]
        public string Ma_Kho { get; set; }
        [ExcelColumn("Ma_Vt")]
        public string Ma_Vt { get; set; }
        /// <summary>
        /// Without an ExcelColumn attribute, LinqToExcel falls back to the property name, so this
        /// fills only from a sheet header named Ten_Vt.
        /// </summary>
        public string Ten_Vt { get; set; }
        [ExcelColumn("Dvt")]
        public string Dvt { get; set; }
        [ExcelColumn("He_So")]
        public Double He_So { get; set; }
        [ExcelColumn("So_Luong")]
        public Double So_Luong { get; set; }
        [ExcelColumn("Thanh_Tien")]
        public Double Thanh_Tien { get; set; }

    }

    /// <summary>
    /// Cdk reads the text columns Ma_DvCs, Tk, Ma_Dt and Ma_Tte, followed by two pairs of doubles:
    /// Du_No and Du_Co, and their _Nt counterparts Du_No_Nt and Du_Co_Nt.
    /// </summary>
    public class Cdk
    {
        [ExcelColumn("Ma_DvCs")]
        public string Ma_DvCs { get; set; }
        [ExcelColumn("Tk")]
        public string Tk { get; set; }
        [ExcelColumn("Ma_Dt")]
        public string Ma_Dt { get; set; }
        [ExcelColumn("Ma_Tte")]
        public string Ma_Tte { get; set; }
        [ExcelColumn("Du_No")]
        public Double Du_No { get; set; }
        [ExcelColumn("Du_Co")]
        public Double Du_Co { get; set; }
        [ExcelColumn("Du_No_Nt")]
        public Double Du_No_Nt { get; set; }
        [ExcelColumn("Du_Co_Nt")]
        public Double Du_Co_Nt { get; set; }
    }
}
