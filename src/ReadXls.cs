/*
 * Imports the rows of the sheet named "telvimex" from an .xls or .xlsx workbook, read through
 * LinqToExcel, into SQL Server tables. CtV and Ctk group the rows into vouchers keyed by Ma_Ct,
 * Ngay_Ct and So_Ct and build header and line objects in memory. They then save every line before
 * any header, and add a CtVAT record and posting calls per voucher. Cdk, cdNtxt, DmDt and DmVt
 * hand each sheet row straight to one save method. Every database helper here opens its own
 * SqlConnection and no transaction spans an import, so an exception partway leaves earlier rows
 * written.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;
using LinqToExcel;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace NorroLix
{
    /// <summary>
    /// Holds only static methods and no fields. Each import gets the unit code, user name, file
    /// path and connection string as arguments, so nothing carries over from one call to the next.
    /// </summary>
    public class ReadXls
    {
        /// <summary>
        /// Imports vouchers into the Ctv header table and the Ctv0 line table, with one CtVAT
        /// record for each header whose tax total is positive. The result is "0" both for an empty
        /// path, where nothing is read, and after a finished import. It is "-1" when the extension
        /// is not .xls or .xlsx. Any exception from reading the sheet or from the database goes to
        /// the caller, with no code returned.
        /// </summary>
        public static string CtV(string Ma_DvCs, string Name, string file, string connecString)
        {
            string Loi = "0";
            // An empty path skips the whole import and still returns "0", so the caller cannot
            // tell it apart from a finished import by the result alone.
            if (file != "")
            {
                // The extension is lower-cased before the comparison, so ".XLS" and ".Xlsx" are
                // accepted. A path with no extension gives an empty string and ends in "-1".
                String Extension = "";
                //Get Extension like .xlsx, .xls
                Extension = Path.GetExtension(file);
                //If user can select anykinds of extension, prevent let user hase select other that excell/excell2007
                if (Extension.ToLower() == ".xls" || Extension.ToLower().Equals(".xlsx"))
                {
                    //set excell object must be excell for open that file
                    var book = new ExcelQueryFactory(file);
                    // The sheet must be named "telvimex". The whole sheet is loaded into memory once
                    // and reused by both the grouping and the per-voucher line queries.
                    IEnumerable<CtvExcell> sheet = from a in book.Worksheet<CtvExcell>("telvimex").ToList() select a;

                    // Sheet rows sharing Ma_Ct, Ngay_Ct and So_Ct become one voucher. Text fields
                    // such as Ma_Dt, Tk and Thue_GTGT come from the group's first row, and later
                    // rows' values for them are ignored. The three amounts are summed. Example:
                    // rows with Thanh_Tien 100 and 200, Tien_Thue 10 and 20 and Tien_Ck 0 and 5
                    // give TongTienHang 300, TongThue 30 and TongCk 5. GroupBy keeps the order in
                    // which each key first appears, and the loop below relies on that order.
                    var groups = sheet.GroupBy(
                       x => new { x.Ma_Ct, x.Ngay_Ct, x.So_Ct }).Select(g =>
                       new
                       {
                           Ma_Ct = g.Key.Ma_Ct,
                           Ngay_Ct = g.Key.Ngay_Ct,
                           So_Ct = g.Key.So_Ct,
                           Ma_Tte = g.First().Ma_Tte,
                           Ma_Hd = g.First().Ma_Hd,
                           Ma_Bp = g.First().Ma_Bp,
                           Ma_Dt = g.First().Ma_Dt,
                           Ong_Ba = g.First().Ong_Ba,
                           Dia_Chi = g.First().Dia_Chi,
                           Dien_Giai = g.First().Dien_Giai,
                           Ma_Km = g.First().Ma_Km,
                           Ma_Nx = g.First().Ma_Nx,
                           Tk = g.First().Tk,
                           TongTienHang = g.Sum(item => item.Thanh_Tien),
                           TongThue = g.Sum(item => item.Tien_Thue),
                           TongCk = g.Sum(item => item.Tien_Ck),
                           Thue_GTGT = g.First().Thue_GTGT,
                           Tk_VAT = g.First().Tk_VAT,
                           Tk_Du_VAT = g.First().Tk_Du_VAT,
                           Ngay_VAT = g.First().Ngay_VAT,
                           So_VAT = g.First().So_VAT,
                           Ky_Hieu = g.First().Ky_Hieu,
                           Ma_KhoN = g.First().Ma_KhoN
                       }).ToList();

                    // Both lists are filled completely before anything is saved. Headers are built
                    // first because each line copies its header's Stt.
                    List<Ctv> CtVlist = new List<Ctv>();
                    List<Ctv0> Ctv0list = new List<Ctv0>();

                    // Kieu_Ct is computed from the full sheet code. PN, CP, TL, PXDC and HD give
                    // "K", PXT gives "V", PXNVL gives "N" and any other code gives "T", so "PNTP"
                    // gets "T". Nh_Ct is a substring search in "PN,CP,TL,PNTP", so "TL" and "PNTP"
                    // give "1", while "HD" and "PXT" give "2".
                    foreach (var voucher in groups)
                    {
                        // Each header draws a new Stt from CreateStt.Cong_Stt. Ma_Ct keeps only
                        // its first two characters, so "PXNVL" is stored as "PX", and each sheet
                        // code must be at least two characters long or Substring throws. When
                        // those two characters are HD or TL, the goods total goes to
                        // TTien2/TTien_Nt2 and the account Tk goes to Tk2, leaving TTien and Tk at
                        // zero and empty; other codes do the reverse. HD also swaps Tk_VAT and
                        // Tk_Du_VAT between Tk3 and Tk_Du3. TTien0 is always goods plus tax.
                        CtVlist.Add(new Ctv
                        {
                            Ma_DvCs = Ma_DvCs,
                            Stt = CreateStt.Cong_Stt(Ma_DvCs, connecString),
                            Kieu_Ct = (voucher.Ma_Ct == "PN" || voucher.Ma_Ct == "CP" || voucher.Ma_Ct == "TL" || voucher.Ma_Ct == "PXDC" || voucher.Ma_Ct == "HD") ? "K" : ((voucher.Ma_Ct == "PXT") ? "V" : (voucher.Ma_Ct == "PXNVL") ? "N" : "T"),
                            Nh_Ct = "PN,CP,TL,PNTP".IndexOf(voucher.Ma_Ct) != -1 ? "1" : "2",
                            Ma_Ct = voucher.Ma_Ct.Substring(0, 2),
                            Ngay_Ct = voucher.Ngay_Ct,
                            So_Ct = voucher.So_Ct,
                            Ma_HD = voucher.Ma_Hd,
                            Ma_Dt = voucher.Ma_Dt,
                            Ong_Ba = voucher.Ong_Ba,
                            Dia_Chi = voucher.Dia_Chi,
                            Dien_Giai0 = voucher.Dien_Giai,
                            Ma_Bp = voucher.Ma_Bp,
                            Ma_Nx = voucher.Ma_Nx,
                            Ma_Km = voucher.Ma_Km,
                            Ma_KhoN = voucher.Ma_KhoN,
                            TTien_Nt = (voucher.Ma_Ct.Substring(0, 2) == "HD" || voucher.Ma_Ct.Substring(0, 2) == "TL") ? 0 : voucher.TongTienHang,
                            TTien_Nt0 = voucher.TongTienHang + voucher.TongThue,
                            TTien_Nt3 = voucher.TongThue,
                            TTien_Nt2 = (voucher.Ma_Ct.Substring(0, 2) == "HD" || voucher.Ma_Ct.Substring(0, 2) == "TL") ? voucher.TongTienHang : 0,
                            TTien_Nt4 = voucher.TongCk,
                            TTien = (voucher.Ma_Ct.Substring(0, 2) == "HD" || voucher.Ma_Ct.Substring(0, 2) == "TL") ? 0 : voucher.TongTienHang,
                            TTien0 = voucher.TongTienHang + voucher.TongThue,
                            TTien3 = voucher.TongThue,
                            TTien2 = (voucher.Ma_Ct.Substring(0, 2) == "HD" || voucher.Ma_Ct.Substring(0, 2) == "TL") ? voucher.TongTienHang : 0,
                            TTien4 = voucher.TongCk,
                            Gia_Thue = "K",
                            Thue_GTGT = voucher.Thue_GTGT,
                            Ma_Tte = voucher.Ma_Tte,
                            Loai_Ck = "1",
                            UserName = Name,
                            Tk = (voucher.Ma_Ct.Substring(0, 2) == "HD" || voucher.Ma_Ct.Substring(0, 2) == "TL") ? "" : voucher.Tk,
                            Tk2 = (voucher.Ma_Ct.Substring(0, 2) == "HD" || voucher.Ma_Ct.Substring(0, 2) == "TL") ? voucher.Tk : "",
                            Tk3 = (voucher.Ma_Ct.Substring(0, 2) == "HD") ? voucher.Tk_Du_VAT : voucher.Tk_VAT,
                            Tk_Du3 = (voucher.Ma_Ct.Substring(0, 2) == "HD") ? voucher.Tk_VAT : voucher.Tk_Du_VAT,
                            Tk4 = "",
                            Ngay_Ct0 = voucher.Ngay_VAT,
                            So_Ct0 = voucher.So_VAT,
                            So_Seri0 = voucher.Ky_Hieu
                        });
                    }
                    // Position i in CtVlist matches groups[i] because both were built in the same
                    // order by the loop above. IndexOf(row) must find this row's own position for
                    // the lookup to pick the right group.
                    foreach (var row in CtVlist)
                    {
                        // Lines are matched on the full code of the header's group, because the
                        // header's Ma_Ct has been cut to two characters.
                        string Ma_Ct = groups[CtVlist.IndexOf(row)].Ma_Ct;
                        // The query is deferred and runs once, in the foreach below. It scans the
                        // whole in-memory sheet for each header, so the work grows with headers
                        // times rows. Matching uses the group's full code together with the
                        // header's date and number.
                        var CtVlist0 = from a in sheet
                                        where a.Ma_Ct == Ma_Ct && a.Ngay_Ct == row.Ngay_Ct & a.So_Ct == row.So_Ct
                                        select new
                                        {
                                            // Because the query is deferred, Cong_Stt is called
                                            // once per matching sheet row when the foreach
                                            // enumerates it, giving each line its own Stt0. Stt
                                            // links the line to the header created above. The
                                            // HD/TL tests use the header's two-character code, so
                                            // they agree with the header's split into primary and
                                            // "2" amounts. Gia_Tb_TT compares the full sheet code:
                                            // "K" only for exactly "PN". For HD/TL, Tk and Tk_Du
                                            // come from a DmVt lookup per line through TkVt_Get;
                                            // otherwise Tk_Du comes from the sheet.
                                            Stt0 = CreateStt.Cong_Stt(Ma_DvCs, connecString),
                                            Stt = row.Stt,
                                            Ma_Kho = a.Ma_Kho,
                                            Ma_Vt = a.Ma_Vt,
                                            Dvt = a.Dvt,
                                            He_So9 = 1,
                                            So_Luong9 = a.So_Luong,
                                            Gia_Nt9 = a.Don_Gia,
                                            Gia9 = a.Don_Gia,
                                            Tien_Nt9 = a.Thanh_Tien,
                                            Tien9 = a.Thanh_Tien,
                                            So_Luong = a.So_Luong,
                                            Gia_Nt = (row.Ma_Ct == "HD" || row.Ma_Ct == "TL") ? 0 : a.Don_Gia,
                                            Gia = (row.Ma_Ct == "HD" || row.Ma_Ct == "TL") ? 0 : a.Don_Gia,
                                            Tien_Nt = (row.Ma_Ct == "HD" || row.Ma_Ct == "TL") ? 0 : a.Thanh_Tien,
                                            Tien = (row.Ma_Ct == "HD" || row.Ma_Ct == "TL") ? 0 : a.Thanh_Tien,
                                            Gia_Nt2 = (row.Ma_Ct == "HD" || row.Ma_Ct == "TL") ? a.Don_Gia : 0,
                                            Gia2 = (row.Ma_Ct == "HD" || row.Ma_Ct == "TL") ? a.Don_Gia : 0,
                                            Tien_Nt2 = (row.Ma_Ct == "HD" || row.Ma_Ct == "TL") ? a.Thanh_Tien : 0,
                                            Tien2 = (row.Ma_Ct == "HD" || row.Ma_Ct == "TL") ? a.Thanh_Tien : 0,
                                            Tien_Nt3 = a.Tien_Thue,
                                            Tien3 = a.Tien_Thue,
                                            Chiet_Khau = 0,
                                            Tien_Nt4 = a.Tien_Ck,
                                            Tien4 = a.Tien_Ck,
                                            Gia_Tb_TT = (a.Ma_Ct == "PN") ? "K" : "C",
                                            Ma_Sp = a.Ma_Sp,
                                            Tk = ("HD,TL").IndexOf(row.Ma_Ct) != -1 ? TkVt_Get("GV", a.Ma_Vt, connecString) : "",
                                            Tk_Du = ("HD,TL").IndexOf(row.Ma_Ct) != -1 ? TkVt_Get("VT", a.Ma_Vt, connecString) : a.Tk_Du,
                                            Tk_Du2 = ("HD,TL").IndexOf(row.Ma_Ct) != -1 ? a.Tk_Du2 : "",
                                            
                                        };
                        // Copies each projected anonymous row into a Ctv0 field by field. The *9
                        // fields and He_So9 of 1 hold the sheet values whatever the voucher code
                        // is.
                        foreach (var row0 in CtVlist0)
                        {
                            Ctv0list.Add(new Ctv0
                            {
                                Stt0 = row0.Stt0,
                                Stt = row0.Stt,
                                Ma_Kho = row0.Ma_Kho,
                                Ma_Vt = row0.Ma_Vt,
                                Dvt = row0.Dvt,
                                He_So9 = row0.He_So9,
                                So_Luong9 = row0.So_Luong9,
                                Gia_Nt9 = row0.Gia_Nt9,
                                Gia9 = row0.Gia9,
                                Tien_Nt9 = row0.Tien_Nt9,
                                Tien9 = row0.Tien9,
                                So_Luong = row0.So_Luong,
                                Gia_Nt = row0.Gia_Nt,
                                Gia = row0.Gia,
                                Tien_Nt = row0.Tien_Nt,
                                Tien = row0.Tien,
                                Gia_Nt2 = row0.Gia_Nt2,
                                Gia2 = row0.Gia2,
                                Tien_Nt2 = row0.Tien_Nt2,
                                Tien2 = row0.Tien2,
                                Tien_Nt3 = row0.Tien_Nt3,
                                Tien3 = row0.Tien3,
                                Chiet_Khau = row0.Chiet_Khau,
                                Tien_Nt4 = row0.Tien_Nt4,
                                Tien4 = row0.Tien4,
                                Gia_Tb_TT = row0.Gia_Tb_TT,
                                Ma_Sp = row0.Ma_Sp,
                                Tk=row0.Tk,
                                Tk_Du=row0.Tk_Du,
                                Tk_Du2=row0.Tk_Du2
                            });
                        }
                    }
                    
                    // Every line of every voucher is inserted before any header. If a header
                    // insert throws afterwards, the lines already written stay in Ctv0.
                    foreach (var row0 in Ctv0list)
                    {
                        // Ctv0_Save opens and closes a separate connection for each line.
                        Ctv0_Save(row0, connecString);
                    }
                    foreach (var row in CtVlist)
                    {
                        // Ctv_Save inserts the header and then runs the UpdateSoCaiV procedure for
                        // this Stt.
                        Ctv_Save(row, connecString);

                        // A tax total of zero or less writes no CtVAT record and leaves Ctv's
                        // TTien_VAT0/TTien_VAT1 untouched.
                        if (row.TTien3 > 0)
                        {
                            // The list always holds exactly one record, so the loop below runs
                            // once per taxed header.
                            List<CtVAT> CtVATlist = new List<CtVAT>();
                            // Tien is TTien0 minus TTien3, which gives back the goods total; for
                            // example 330 - 30 = 300. For HD headers Tk and Tk_Du swap the
                            // header's Tk3/Tk_Du3 back, and No_Co is "C" only when Tk_Du3 contains
                            // "33311". Every other code gets "N". Ma_DtGTGT receives the Ms_Thue
                            // part and Ten_DtGTGT the Ten_Dt part of the DmDt lookup, each from
                            // its own database query.
                            CtVATlist.Add(new CtVAT
                            {
                                Ma_DvCs = Ma_DvCs,
                                Stt = row.Stt,
                                Ngay_Ct0 = row.Ngay_Ct0,
                                So_Ct0 = row.So_Ct0,
                                So_Seri0 = row.So_Seri0,
                                Mau_Ct0 = "",
                                Dien_Giai = row.Dien_Giai0,
                                Ghi_Chu = "",
                                Ma_DtGTGT = Gettype("0", row.Ma_Dt, connecString),
                                Ten_DtGTGT = Gettype("1", row.Ma_Dt, connecString),
                                VAT_Ck = "C",
                                Thue_GTGT = row.Thue_GTGT,
                                Tk = (row.Ma_Ct.Substring(0, 2) == "HD") ? row.Tk_Du3 : row.Tk3,
                                Tk_Du = (row.Ma_Ct.Substring(0, 2) == "HD") ? row.Tk3 : row.Tk_Du3,
                                No_Co = (row.Ma_Ct.Substring(0, 2) == "HD") ? ((row.Tk_Du3.IndexOf("33311") != -1) ? "C" : "N") : "N",
                                So_Luong = 0,
                                Tien = (row.TTien0 - row.TTien3),
                                Tien3 = row.TTien3,
                                Hoa_Don = "C",
                                Thue_XNK = "K",
                                TSCD_CK = "K",
                                Dieu_Chinh = "K",
                                Hang_NLTS = "K",
                                Loai_Vat = "1",
                                UserName = Name
                            });
                            foreach (var row1 in CtVATlist)
                            {
                                // AddVAT also runs UpdateCtk with this Stt, which touches Ctk rows
                                // that share the number. UpdateCtv then writes the same tax total
                                // into this header's Ctv row.
                                AddVAT(row1, connecString);
                                UpdateCtv(row.Stt, row.TTien3, connecString);
                            }
                        }
                    }
                }
                else
                {
                    // The sheet is never opened for a wrong extension, so no row is written.
                    Loi = "-1";
                }
            }
            return Loi;
    }
        /// <summary>
        /// Returns one account column of the DmVt row for Ma_Vt. The selector picks the column:
        /// "GV" gives Tk_Gv, "VT" Tk_Vt, "DT" Tk_Dt, "CK" Tk_Ck and "TL" Tk_HBTL. An unknown
        /// selector or a missing item gives "".
        /// </summary>
        public static string TkVt_Get(string t, string Ma_Vt, string connecString)
        {
            string result = "";
            using SqlConnection conn = new SqlConnection(connecString);
            SqlCommand cmd = new SqlCommand("Select Tk_Vt,Tk_Gv,Tk_Dt,Tk_Ck,Tk_HBTL From DmVt Where Ma_Vt = @p_Ma_Vt", conn);
            // A null item code is sent as an empty string, which matches only a DmVt row whose
            // Ma_Vt is empty.
            cmd.Parameters.Add("@p_Ma_Vt", SqlDbType.VarChar).Value = Ma_Vt ?? "";
            cmd.CommandType = System.Data.CommandType.Text;
            // Gọi hàm Open để kết nối CSDL
            conn.Open();
            SqlDataReader reader = cmd.ExecuteReader();
            // If several rows match, each overwrites result, so the last row read wins. A DBNull
            // column turns into "" through ToString.
            while (reader.Read())
            {
                if (t == "GV")
                {
                    result = reader["Tk_Gv"].ToString();
                }
                if (t == "VT")
                {
                    result = reader["Tk_Vt"].ToString();
                }
                if (t == "DT")
                {
                    result = reader["Tk_Dt"].ToString();
                }
                if (t == "CK")
                {
                    result = reader["Tk_Ck"].ToString();
                }
                if (t == "TL")
                {
                    result = reader["Tk_HBTL"].ToString();
                }

            }
            // Đóng kết kết nối
            reader.Close();
            // The using declaration disposes the connection at the end of the method even if the
            // reader throws before this explicit Close.
            conn.Close();
            return result;
        }
        /// <summary>
        /// Imports general vouchers from sheet "telvimex". The return codes are the same as for CtV: "0"
        /// for success or an empty path, and "-1" for a wrong extension.
        /// </summary>
        public static string Ctk(string Ma_DvCs, string Name, string file, string connecString)
        {
            // Same structure as CtV, but here each header keeps its full Ma_Ct. Every sheet row
            // becomes a pair of Ctk0 lines, debit then credit, and the VAT record is derived from
            // account codes rather than from a tax column.
            string Loi = "0";
            if (file != "")
            {
                String Extension = "";
                //Get Extension like .xlsx, .xls
                Extension = Path.GetExtension(file);
                //If user can select anykinds of extension, prevent let user hase select other that excell/excell2007
                if (Extension.ToLower() == ".xls" || Extension.ToLower().Equals(".xlsx"))
                {
                    //set excell object must be excell for open that file
                    var book = new ExcelQueryFactory(file);
                    // ToList reads the sheet once. sheet then filters that in-memory list for
                    // grouping and for each header's line query.
                    IEnumerable<CtkExcell> sheet = from a in book.Worksheet<CtkExcell>("telvimex").ToList() select a;

                    // Kieu_Ct is always "K". Nh_Ct is "1" for a first row coded PT or BC, "3" for
                    // PK and "2" otherwise. All other header fields come from the group's first
                    // row, and TTien_Nt and TTien are the sums of the rows' Tien_Nt and Tien.
                    var groups = sheet.GroupBy(
                       x => new { x.Ma_Ct, x.Ngay_Ct, x.So_Ct }).Select(g =>
                       new
                       {
                           Kieu_Ct="K",
                           Nh_Ct = (g.First().Ma_Ct == "PT" || g.First().Ma_Ct == "BC") ? "1" : (g.First().Ma_Ct == "PK") ? "3" : "2",
                           Ma_Ct = g.First().Ma_Ct,
                           Ngay_Ct = g.First().Ngay_Ct,
                           So_Ct = g.First().So_Ct,
                           Ma_Dt = g.First().Ma_Dt,
                           Ong_Ba = g.First().Ong_Ba,
                           Dia_Chi = g.First().Dia_Chi,
                           Dien_Giai0 = g.First().Dien_Giai0,
                           Ma_Tte = g.First().Ma_Tte,
                           Ma_Hd = g.First().Ma_Hd,
                           Ma_Bp = g.First().Ma_Bp,
                           TTien_Nt = g.Sum(item => item.Tien_Nt),
                           TTien = g.Sum(item => item.Tien),
                           Ngay_VAT = g.First().Ngay_VAT,
                           So_VAT = g.First().So_VAT,
                           Ky_Hieu = g.First().Ky_Hieu
                       }).ToList();

                    List<Ctk> Ctklist = new List<Ctk>();
                    List<Ctk0> Ctk0list = new List<Ctk0>();

                    // One Ctk per group, in group order, each with a new Stt from Cong_Stt.
                    // Ngay_VAT, So_VAT and Ky_Hieu are kept on the header so the VAT record can
                    // use them later.
                    foreach (var voucher in groups)
                    {
                        Ctklist.Add(new Ctk
                        {
                            Ma_DvCs = Ma_DvCs,
                            Stt = CreateStt.Cong_Stt(Ma_DvCs, connecString),
                            Kieu_Ct = voucher.Kieu_Ct,
                            Nh_Ct = voucher.Nh_Ct,
                            Ma_Ct = voucher.Ma_Ct,
                            Ngay_Ct = voucher.Ngay_Ct,
                            So_Ct = voucher.So_Ct,
                            Ma_Dt = voucher.Ma_Dt,
                            Ong_Ba = voucher.Ong_Ba,
                            Dia_Chi = voucher.Dia_Chi,
                            Dien_Giai0 = voucher.Dien_Giai0,
                            Ma_Tte = voucher.Ma_Tte,
                            Ma_Hd = voucher.Ma_Hd,
                            Ma_Bp = voucher.Ma_Bp,
                            TTien_Nt = voucher.TTien_Nt,
                            TTien = voucher.TTien,
                            UserName = Name,
                            Ngay_VAT = voucher.Ngay_VAT,
                            So_VAT = voucher.So_VAT,
                            Ky_Hieu = voucher.Ky_Hieu
                        });
                    }

                    foreach (var row in Ctklist)
                    {
                        // Stt_Nv restarts at 1 for every header and numbers that header's lines in
                        // the order they are added.
                        int Stt_Nv = 1;
                        // Matching uses the header's own Ma_Ct, date and number. Lines take Ma_Dt
                        // from the header, which is the group's first row, not from their own
                        // sheet row.
                        var Ctklist0 = from a in sheet
                                        where a.Ma_Ct == row.Ma_Ct && a.Ngay_Ct == row.Ngay_Ct & a.So_Ct == row.So_Ct
                                        select new
                                        {
                                            Stt = row.Stt,
                                            Dien_Giai = a.Dien_Giai,
                                            Tk_No = a.Tk_No,
                                            Tk_Co = a.Tk_Co,
                                            Tien_Nt = a.Tien_Nt,
                                            Tien = a.Tien,
                                            Ma_Dt = row.Ma_Dt,
                                            Ma_Sp = a.Ma_Sp,
                                            Ma_Km = a.Ma_Km

                                        };
                        // Each sheet row yields two Ctk0 lines with the same Dien_Giai and
                        // amounts: a debit "N" on Tk_No and a credit "C" on Tk_Co. So every
                        // voucher with at least one row has lines on both sides.
                        foreach (var row0 in Ctklist0)
                        {
                            // Ma_Dt, Ma_Km and Ma_Sp are kept only when the matching DmTk flag for
                            // Tk_No reads "C"; otherwise they are blanked. That costs three
                            // queries per line and a new Stt0 per line.
                            Ctk0list.Add(new Ctk0
                            {
                                Stt = row0.Stt,
                                Stt0 = CreateStt.Cong_Stt(Ma_DvCs, connecString),
                                No_Co = "N",
                                Stt_Nv = Stt_Nv,
                                Dien_Giai = row0.Dien_Giai,
                                Tk = row0.Tk_No,
                                Tien_Nt = row0.Tien_Nt,
                                Tien = row0.Tien,
                                Ma_Dt = CheckTkDt(row0.Tk_No, connecString) == "C" ? row0.Ma_Dt : "",
                                Ma_Km = CheckTkKm(row0.Tk_No, connecString) == "C" ? row0.Ma_Km : "",
                                Ma_Sp = CheckTkGt(row0.Tk_No, connecString) == "C" ? row0.Ma_Sp : ""
                            });
                            // With two sheet rows, Stt_Nv runs 1 (N), 2 (C), 3 (N), 4 (C).
                            Stt_Nv = Stt_Nv + 1;
                            // The credit line repeats the three DmTk checks against Tk_Co instead
                            // of Tk_No.
                            Ctk0list.Add(new Ctk0
                            {
                                Stt = row0.Stt,
                                Stt0 = CreateStt.Cong_Stt(Ma_DvCs, connecString),
                                No_Co = "C",
                                Stt_Nv = Stt_Nv,
                                Dien_Giai = row0.Dien_Giai,
                                Tk = row0.Tk_Co,
                                Tien_Nt = row0.Tien_Nt,
                                Tien = row0.Tien,
                                Ma_Dt = CheckTkDt(row0.Tk_Co, connecString) == "C" ? row0.Ma_Dt : "",
                                Ma_Km = CheckTkKm(row0.Tk_Co, connecString) == "C" ? row0.Ma_Km : "",
                                Ma_Sp = CheckTkGt(row0.Tk_Co, connecString) == "C" ? row0.Ma_Sp : ""
                            });
                            Stt_Nv = Stt_Nv + 1;
                        }
                    }

                    // Per-voucher state for the VAT record, kept across the header loop and
                    // cleared at the end of each pass. Tk_co1 is not cleared, but it is always set
                    // again before it is used.
                    string Tk_no1 = "";
                    string Tk_co1 = "";
                    string No_Co1="";
                    double Thue_Vat = 0;
                    double Thue_Vat1 = 0;
                    
                     // As in CtV, all lines of all vouchers are saved before any header.
                     foreach (var row0 in Ctk0list)
                    {
                       Ctk0_Save(row0, connecString);

                    }
                    foreach (var row in Ctklist)
                    {
                        // Ctk_Save inserts the header and, when the procedure's result is "1",
                        // runs UpdateSoCai for this Stt.
                        Ctk_Save(row, connecString);
                        // The filter looks for the text "33311" or "1331" anywhere in a line's
                        // account code, so longer codes that contain either string are matched
                        // too.
                        var Vat=from p in Ctk0list
                                where p.Stt==row.Stt && (p.Tk.IndexOf("33311")!=-1 || p.Tk.IndexOf("1331")!=-1)
                                select p;
                        // Thue_Vat1 sums the Tien of every matched line. No_Co1, Tk_no1 and Tk_co1
                        // end up with the values from the last matched line.
                        foreach (var row0 in Vat)
                        {
                            // For a debit-side match, the counter account is the first credit
                            // account of the voucher.
                            if (row0.No_Co == "N")
                            {
                                No_Co1 = "N";
                                Thue_Vat1 = Thue_Vat1 + row0.Tien;
                                Tk_no1 = row0.Tk;
                                // AddTk_Du cannot come up empty here: lines are always added in
                                // debit/credit pairs, and a matched line means the voucher has a
                                // pair.
                                Tk_co1 = AddTk_Du(Ctk0list, "C", row.Stt);
                            }
                            else
                            {
                                // For a credit-side match, the counter account is the first debit
                                // account of the voucher.
                                No_Co1 = "C";
                                Thue_Vat1 = Thue_Vat1 + row0.Tien;
                                Tk_no1 = row0.Tk;
                                Tk_co1 = AddTk_Du(Ctk0list, "N", row.Stt);
                            }
                        }
                        // Thue_Vat, the base, is the sum of the other lines on the same side as
                        // the last matched line, leaving out lines whose account equals Tk_no1.
                        if (No_Co1 != "")
                        {
                            var Vat1 = from p in Ctk0list
                                       where p.Stt == row.Stt
                                       select p;
                            foreach (var row1 in Vat1)
                            {
                                // Example: sheet rows (Tk_No 1331, Tk_Co 7000, Tien 10) and (Tk_No
                                // 6000, Tk_Co 7000, Tien 100). The match is N/1331, so Thue_Vat1 =
                                // 10 and Tk_co1 = 7000. The only N line with another account is
                                // 6000, so Thue_Vat = 100.
                                if (row1.No_Co == No_Co1 && row1.Tk != Tk_no1)
                                {
                                    Thue_Vat = Thue_Vat + row1.Tien;
                                }
                            }
                        }
                        // Only a positive total of matched amounts writes a VAT record.
                        if (Thue_Vat1 > 0)
                        {
                            List<CtVAT> CtVATlist = new List<CtVAT>();
                            // Thue_GTGT is the matched total as a percentage of the base, with 0
                            // when the base is zero; in the example, 10 * 100 / 100 = 10. Tien
                            // takes the base and Tien3 the matched total. Tk, Tk_Du and No_Co come
                            // from the last matched line and its counter account.
                            CtVATlist.Add(new CtVAT
                            {
                                Ma_DvCs = Ma_DvCs,
                                Stt = row.Stt,
                                Ngay_Ct0 = row.Ngay_VAT,
                                So_Ct0 = row.So_VAT,
                                So_Seri0 = row.Ky_Hieu,
                                Mau_Ct0 = "",
                                Dien_Giai = row.Dien_Giai0,
                                Ghi_Chu = "",
                                Ma_DtGTGT = Gettype("0", row.Ma_Dt, connecString),
                                Ten_DtGTGT = Gettype("1", row.Ma_Dt, connecString),
                                VAT_Ck = "C",
                                Thue_GTGT = (Thue_Vat == 0) ? 0 : (Thue_Vat1 * 100) / Thue_Vat,
                                Tk = Tk_no1,
                                Tk_Du = Tk_co1,
                                No_Co = No_Co1,
                                So_Luong = 0,
                                Tien = Thue_Vat,
                                Tien3 = Thue_Vat1,
                                Hoa_Don = "C",
                                Thue_XNK = "K",
                                TSCD_CK = "K",
                                Dieu_Chinh = "K",
                                Hang_NLTS = "K",
                                Loai_Vat = "1",
                                UserName = Name
                            });
                            foreach (var row1 in CtVATlist)
                            {
                                // AddVAT then runs UpdateCtk, which sets this header's TTien_VAT0
                                // and TTien_VAT1 to Thue_Vat1, replacing the TTien that Ctk_Save
                                // wrote.
                                AddVAT(row1, connecString);
                            }
                        }
                        // Runs the UpdateSoCai procedure for every header, whether or not a VAT
                        // record was written.
                        UpdateSoCai(row.Stt, connecString);
                        Tk_no1 = "";
                        No_Co1 = "";
                        Thue_Vat = 0;
                        Thue_Vat1 = 0;
                    }
                }
                else
                {
                    Loi = "-1";
                }
            }
            return Loi;
        }
        /// <summary>
        /// Returns the account of the first line of voucher stt on side nc, in list order.
        /// </summary>
        private static string AddTk_Du(List<Ctk0> x, string nc, string stt)
        {
            var accounts =
        from p in x
        where p.Stt == stt && p.No_Co==nc
        select p.Tk;
            // First throws InvalidOperationException when no line of that voucher has that side.
            return accounts.First();
        }
        /// <summary>
        /// Saves one VAT record through the CtVAT_Save procedure and then copies its Tien3 into the
        /// Ctk header with the same Stt. Both CtV and Ctk go through this path.
        /// </summary>
        public static void AddVAT(CtVAT dm, string connecString)
        {
            using SqlConnection conn = new SqlConnection(connecString);
            SqlCommand com = new SqlCommand("CtVAT_Save", conn);
            com.CommandType = CommandType.StoredProcedure;
            // A VATID of 0 is sent on every call; the procedure's @p_Result output is added but
            // never read.
            com.Parameters.Add("@p_VATID", SqlDbType.BigInt).Value = 0;
            com.Parameters.Add("@p_Ma_DvCs", SqlDbType.VarChar, 2).Value = dm.Ma_DvCs;
            com.Parameters.Add("@p_Stt", SqlDbType.VarChar, 20).Value = dm.Stt;
            com.Parameters.Add("@p_Ngay_Ct0", SqlDbType.DateTime).Value = FlatDate.ConvertToDate(dm.Ngay_Ct0);
            com.Parameters.Add("@p_So_Ct0", SqlDbType.VarChar, 10).Value = dm.So_Ct0;
            com.Parameters.Add("@p_So_Seri0", SqlDbType.VarChar, 10).Value = dm.So_Seri0;
            com.Parameters.Add("@p_Mau_Ct0", SqlDbType.VarChar, 10).Value = dm.Mau_Ct0;
            com.Parameters.Add("@p_Dien_Giai", SqlDbType.VarChar, 128).Value = ConvertFont.UtoTcvn(dm.Dien_Giai);
            com.Parameters.Add("@p_Ghi_Chu", SqlDbType.VarChar, 10).Value = "";
            com.Parameters.Add("@p_Ma_DtGTGT", SqlDbType.VarChar, 16).Value = ConvertFont.UtoTcvn(dm.Ma_DtGTGT);
            com.Parameters.Add("@p_Ten_DtGTGT", SqlDbType.VarChar, 64).Value = ConvertFont.UtoTcvn(dm.Ten_DtGTGT);
            com.Parameters.Add("@p_VAT_Ck", SqlDbType.VarChar, 1).Value = ConvertFont.UtoTcvn(dm.VAT_Ck);
            com.Parameters.Add("@p_Thue_GTGT", SqlDbType.Float).Value = Convert.ToDouble(dm.Thue_GTGT);
            com.Parameters.Add("@p_Tk", SqlDbType.VarChar, 10).Value = ConvertFont.UtoTcvn(dm.Tk);
            com.Parameters.Add("@p_Tk_Du", SqlDbType.VarChar, 10).Value = ConvertFont.UtoTcvn(dm.Tk_Du);
            com.Parameters.Add("@p_No_Co", SqlDbType.VarChar, 1).Value = ConvertFont.UtoTcvn(dm.No_Co);
            com.Parameters.Add("@p_So_Luong", SqlDbType.Float).Value = 0;
            com.Parameters.Add("@p_Gia", SqlDbType.Float).Value = 0;
            com.Parameters.Add("@p_Tien", SqlDbType.Float).Value = Convert.ToDouble(dm.Tien);
            com.Parameters.Add("@p_Tien3", SqlDbType.Float).Value = Convert.ToDouble(dm.Tien3);
            com.Parameters.Add("@p_Hoa_Don", SqlDbType.VarChar, 1).Value = dm.Hoa_Don;
            com.Parameters.Add("@p_Thue_XNK", SqlDbType.VarChar, 1).Value = dm.Thue_XNK;
            com.Parameters.Add("@p_TSCD_CK", SqlDbType.VarChar, 1).Value = dm.TSCD_CK;
            com.Parameters.Add("@p_Dieu_Chinh", SqlDbType.VarChar, 1).Value = dm.Dieu_Chinh;
            com.Parameters.Add("@p_Hang_NLTS", SqlDbType.VarChar, 1).Value = dm.Hang_NLTS;
            com.Parameters.Add("@p_Loai_Vat", SqlDbType.VarChar, 1).Value = dm.Loai_Vat;
            com.Parameters.Add("@p_UserName", SqlDbType.VarChar, 8).Value = dm.UserName;
            com.Parameters.Add("@p_Ngay_Ct", SqlDbType.DateTime).Value = FlatDate.ConvertToDate(dm.Ngay_Ct);
            com.Parameters.Add("@p_Result", SqlDbType.SmallInt).Direction = ParameterDirection.Output;
            // Gọi hàm Open để kết nối CSDL
            conn.Open();
            com.ExecuteNonQuery();
            conn.Close();
            // Runs after the connection above is closed and opens a new one of its own.
            UpdateCtk(dm.Stt, Convert.ToDouble(dm.Tien3), connecString);
        }
        /// <summary>
        /// Sets both TTien_VAT0 and TTien_VAT1 of every Ctv row with this Stt to the same amount. A
        /// null Stt is sent as "".
        /// </summary>
        public static void UpdateCtv(string Stt, double Tien_Vat, string connecString)
        {
            using SqlConnection conn = new SqlConnection(connecString);
            SqlCommand cmd = new SqlCommand("UPDATE Ctv SET TTien_VAT0 = @p_Tien_Vat , " +
                "TTien_VAT1 = @p_Tien_Vat WHERE Stt = @p_Stt", conn);
            cmd.Parameters.Add("@p_Tien_Vat", SqlDbType.Float).Value = Tien_Vat;
            cmd.Parameters.Add("@p_Stt", SqlDbType.VarChar).Value = Stt ?? "";
            cmd.CommandType = System.Data.CommandType.Text;
            // Gọi hàm Open để kết nối CSDL
            conn.Open();
            cmd.ExecuteNonQuery();
            conn.Close();
        }
        /// <summary>
        /// Same update as UpdateCtv against the Ctk table. Through AddVAT it runs for both import
        /// kinds.
        /// </summary>
        public static void UpdateCtk(string Stt,double Tien_Vat, string connecString)
        {
            using SqlConnection conn = new SqlConnection(connecString);
            SqlCommand cmd = new SqlCommand("UPDATE Ctk SET TTien_VAT0 = @p_Tien_Vat , " +
                "TTien_VAT1 = @p_Tien_Vat WHERE Stt = @p_Stt" , conn);
            cmd.Parameters.Add("@p_Tien_Vat", SqlDbType.Float).Value = Tien_Vat;
            cmd.Parameters.Add("@p_Stt", SqlDbType.VarChar).Value = Stt ?? "";
            cmd.CommandType = System.Data.CommandType.Text;
            // Gọi hàm Open để kết nối CSDL
            conn.Open();
            cmd.ExecuteNonQuery();
            conn.Close();
        }
        /// <summary>
        /// Runs the UpdateSoCai procedure for one Stt. This two-argument overload is the public
        /// one, chosen by argument count over the private overload below.
        /// </summary>
        public static void UpdateSoCai(string Stt, string connecString)
        {
            using SqlConnection conn = new SqlConnection(connecString);
            SqlCommand com = new SqlCommand("UpdateSoCai", conn);
            com.Parameters.Add("@p_Stt", SqlDbType.VarChar, 20).Value = Stt;
            // Khai báo kiểu khai báo là StoredProcedure: thủ tục
            com.CommandType = System.Data.CommandType.StoredProcedure;
            // Gọi hàm Open để kết nối CSDL
            conn.Open();
            com.ExecuteNonQuery();
            conn.Close();
        }
        /// <summary>
        /// Returns the DmDt partner's Ten_Dt when t is "1" and its Ms_Thue for any other t. Both
        /// values come from the "|"-joined string of Ten_Dt_Get.
        /// </summary>
        public static string Gettype(string t, string Ma_Dt, string connecString)
        {
            string result ;
            // Each call runs its own query, so filling both Ma_DtGTGT and Ten_DtGTGT reads DmDt
            // twice. A '|' inside Ten_Dt splits it further and shifts the index 1 part.
            string[] TTDt = Ten_Dt_Get(Ma_Dt, connecString).Split('|');
            if (t=="1")
            {
                // For an unknown partner Ten_Dt_Get returns " | ", which splits into " " and " ",
                // so the result is a single space rather than "".
                result = ((TTDt[0] == "") || (TTDt[0] == null)) ? "" : TTDt[0];
            }
            else
            {
                result = ((TTDt[1] == "") || (TTDt[1] == null)) ? "" : TTDt[1];
            }
            return result;
        }
        
        /// <summary>
        /// Builds "Ten_Dt|Ms_Thue" from DmDt for Ma_Dt. With several matches the last row wins.
        /// With none the result is " | ", which still splits into two parts for Gettype.
        /// </summary>
        public static string Ten_Dt_Get(string Ma_Dt, string connecString)
        {
            string result = "";
            using SqlConnection conn = new SqlConnection(connecString);
            SqlCommand cmd = new SqlCommand("Select Ten_Dt,Ms_Thue From DmDt Where Ma_Dt = @p_Ma_Dt", conn);
            cmd.Parameters.Add("@p_Ma_Dt", SqlDbType.VarChar).Value = Ma_Dt ?? "";
            cmd.CommandType = System.Data.CommandType.Text;
            // Gọi hàm Open để kết nối CSDL
            conn.Open();
            SqlDataReader reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                result = reader["Ten_Dt"].ToString()+"|"+reader["Ms_Thue"].ToString();
            }
            // Đóng kết kết nối
            reader.Close();
            conn.Close();
            // An empty result happens only when no row was read, since a read row always
            // contributes at least the "|".
            return (result == "") ? " | " : result;
        }
        /// <summary>
        /// Reads the Tk_Dt flag of account tk from DmTk. The result is "K" when the account is
        /// missing and "" when the column is DBNull. Ctk keeps a line's Ma_Dt only when this
        /// returns "C".
        /// </summary>
        public static string CheckTkDt(string tk, string connecString)
        {
            string result = "K";
            using SqlConnection conn = new SqlConnection(connecString);
            SqlCommand cmd = new SqlCommand("Select Tk_Dt From DmTk Where Tk = @p_Tk", conn);
            cmd.Parameters.Add("@p_Tk", SqlDbType.VarChar).Value = tk ?? "";
            cmd.CommandType = System.Data.CommandType.Text;
            // Gọi hàm Open để kết nối CSDL
            conn.Open();
            SqlDataReader reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                result = reader["Tk_Dt"].ToString();
            }
            // Đóng kết kết nối
            reader.Close();
            conn.Close();
            return result;
        }
        /// <summary>
        /// Same lookup as CheckTkDt for the Tk_Km column; Ctk keeps Ma_Km only on "C".
        /// </summary>
        public static string CheckTkKm(string tk, string connecString)
        {
            string result = "K";
            using SqlConnection conn = new SqlConnection(connecString);
            SqlCommand cmd = new SqlCommand("Select Tk_Km From DmTk Where Tk = @p_Tk", conn);
            cmd.Parameters.Add("@p_Tk", SqlDbType.VarChar).Value = tk ?? "";
            cmd.CommandType = System.Data.CommandType.Text;
            // Gọi hàm Open để kết nối CSDL
            conn.Open();
            SqlDataReader reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                result = reader["Tk_Km"].ToString();
            }
            // Đóng kết kết nối
            reader.Close();
            conn.Close();
            return result;
        }
        /// <summary>
        /// Same lookup for the Tk_Gt column; Ctk keeps Ma_Sp only on "C".
        /// </summary>
        public static string CheckTkGt(string tk, string connecString)
        {
            string result = "K";
            using SqlConnection conn = new SqlConnection(connecString);
            SqlCommand cmd = new SqlCommand("Select Tk_Gt From DmTk Where Tk = @p_Tk", conn);
            cmd.Parameters.Add("@p_Tk", SqlDbType.VarChar).Value = tk ?? "";
            cmd.CommandType = System.Data.CommandType.Text;
            // Gọi hàm Open để kết nối CSDL
            conn.Open();
            SqlDataReader reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                result = reader["Tk_Gt"].ToString();
            }
            // Đóng kết kết nối
            reader.Close();
            conn.Close();
            return result;
        }
        /// <summary>
        /// Imports one Cdk_Save call per sheet row for unit Ma_DvCs, with the same "0"/"-1" results
        /// as CtV.
        /// </summary>
        public static string Cdk(string Ma_DvCs, string file, string connecString)
        {
            string Loi = "0";
            if (file != "")
            {
                String Extension = "";
                //Get Extension like .xlsx, .xls
                Extension = Path.GetExtension(file);
                //If user can select anykinds of extension, prevent let user hase select other that excell/excell2007
                if (Extension.ToLower() == ".xls" || Extension.ToLower().Equals(".xlsx"))
                {
                    //set excell object must be excell for open that file
                    var book = new ExcelQueryFactory(file);
                    // Without ToList the query reads the sheet while the loop runs. A row that
                    // fails to save stops the loop and leaves the earlier rows saved.
                    var ct = (from a in book.Worksheet<Cdk>("telvimex") select a);
                    foreach (var row in ct)
                    {
                        Cdk_Save(Ma_DvCs, row, connecString);
                    }
                }
                else
                {
                    Loi = "-1";
                }
            }
            return Loi;
        }
        /// <summary>
        /// Imports one CdNTXT_Save call per sheet row. Ngay is the single date applied to every
        /// row.
        /// </summary>
        public static string cdNtxt(string Ma_DvCs,string UserName, string Ngay,string file, string connecString)
        {
            string Loi = "0";
            if (file != "")
            {
                String Extension = "";
                //Get Extension like .xlsx, .xls
                Extension = Path.GetExtension(file);
                //If user can select anykinds of extension, prevent let user hase select other that excell/excell2007
                if (Extension.ToLower() == ".xls" || Extension.ToLower().Equals(".xlsx"))
                {
                    //set excell object must be excell for open that file
                    var book = new ExcelQueryFactory(file);
                    var ct = (from a in book.Worksheet<CdNtxt>("telvimex") select a);
                    foreach (var row in ct)
                    {
                        // Each row gets a new Stt0 inside cdNtxt_Save; UserName is not passed on.
                        cdNtxt_Save(Ma_DvCs,Ngay, row, connecString);
                    }
                }
                else
                {
                    Loi = "-1";
                }
            }
            return Loi;
        }
        /// <summary>
        /// Imports DmDt rows one by one through DmDt_Save, always in "M" mode. Results are "0"/"-1"
        /// as elsewhere.
        /// </summary>
        public static string DmDt(string file, string connecString)
        {
            string Loi = "0";
            if (file != "")
            {
                String Extension = "";
                //Get Extension like .xlsx, .xls
                Extension = Path.GetExtension(file);
                //If user can select anykinds of extension, prevent let user hase select other that excell/excell2007
                if (Extension.ToLower() == ".xls" || Extension.ToLower().Equals(".xlsx"))
                {
                    //set excell object must be excell for open that file
                    var book = new ExcelQueryFactory(file);
                    var ct = (from a in book.Worksheet<DmDt>("telvimex") select a);
                    foreach (var row in ct)
                    {
                        DmDt_Save(row, connecString);
                    }
                }
                else
                {
                    Loi = "-1";
                }
            }
            return Loi;
        }
        /// <summary>
        /// Imports DmVt rows one by one through DmVt_Save, with the same result codes.
        /// </summary>
        public static string DmVt(string file, string connecString)
        {
            string Loi = "0";
            if (file != "")
            {
                String Extension = "";
                //Get Extension like .xlsx, .xls
                Extension = Path.GetExtension(file);
                //If user can select anykinds of extension, prevent let user hase select other that excell/excell2007
                if (Extension.ToLower() == ".xls" || Extension.ToLower().Equals(".xlsx"))
                {
                    //set excell object must be excell for open that file
                    var book = new ExcelQueryFactory(file);
                    var ct = (from a in book.Worksheet<DmVt>("telvimex") select a);
                    foreach (var row in ct)
                    {
                        DmVt_Save(row, connecString);
                    }
                }
                else
                {
                    Loi = "-1";
                }
            }
            return Loi;
        }
        private static void DmDt_Save(DmDt dm, string Connect)
        {
            // Tạo đối tượng SqlConnection với mỗi lần truyền vào Connectstring
            using SqlConnection conn = new SqlConnection(Connect);
            // Khai báo SqlCommand để gọi CSDL
            SqlCommand com = new SqlCommand("DmDt_Save", conn);
            // Khai báo kiểu khai báo là StoredProcedure: thủ tục
            com.CommandType = System.Data.CommandType.StoredProcedure;
            // Truyền tham số vào SP (nếu có)
            com.Parameters.Add("@p_Moi_Sua", SqlDbType.Char, 1).Value = "M";
            // The DTID and Result outputs are declared but not read after the call.
            com.Parameters.Add("@p_DTID", SqlDbType.SmallInt).Direction = ParameterDirection.Output;
            com.Parameters.Add("@p_Ma_Dt", SqlDbType.VarChar, 16).Value = ConvertFont.UtoTcvn(dm.Ma_Dt);
            com.Parameters.Add("@p_Ten_Dt", SqlDbType.VarChar, 64).Value = ConvertFont.UtoTcvn(dm.Ten_Dt);
            com.Parameters.Add("@p_Doi_Tac", SqlDbType.VarChar, 64).Value = ConvertFont.UtoTcvn(dm.Doi_Tac);
            com.Parameters.Add("@p_Dia_Chi", SqlDbType.VarChar, 64).Value = ConvertFont.UtoTcvn(dm.Dia_Chi);
            com.Parameters.Add("@p_Phone", SqlDbType.VarChar, 32).Value = ConvertFont.UtoTcvn(dm.Phone);
            com.Parameters.Add("@p_Tk_Nh", SqlDbType.VarChar, 32).Value = ConvertFont.UtoTcvn(dm.Tk_Nh);
            com.Parameters.Add("@p_Ms_Thue", SqlDbType.VarChar, 32).Value = ConvertFont.UtoTcvn(dm.Ms_Thue);
            com.Parameters.Add("@p_Dc_Nh", SqlDbType.VarChar, 64).Value = ConvertFont.UtoTcvn(dm.Ten_Nh);
            com.Parameters.Add("@p_Ma_Nh_Dt", SqlDbType.VarChar, 16).Value = ConvertFont.UtoTcvn(dm.Ma_Nh_Dt);
            com.Parameters.Add("@p_Stt_Nh_Dt", SqlDbType.VarChar, 2).Value = "01";
            com.Parameters.Add("@p_Han_Tt", SqlDbType.Float, 10).Value = Convert.ToDouble(dm.Han_Tt);
            com.Parameters.Add("@p_Ma_Loai1", SqlDbType.VarChar, 16).Value = ConvertFont.UtoTcvn(dm.Phan_Loai);
            com.Parameters.Add("@p_Ma_Loai2", SqlDbType.VarChar, 16).Value = "";
            com.Parameters.Add("@p_Ma_Loai3", SqlDbType.VarChar, 16).Value = "";
            com.Parameters.Add("@p_Dinh_Chi", SqlDbType.VarChar, 1).Value = dm.Dinh_Chi;
            // Tham số Output, nếu tạo SP(@p_Result as SMALLINT OUTPUT) thì ở đây cũng phải như vậy
            com.Parameters.Add("@p_Result", SqlDbType.SmallInt).Direction = ParameterDirection.Output;
            // Gọi hàm Open để kết nối CSDL
            conn.Open();
            com.ExecuteNonQuery();
            conn.Close();
        }
        /// <summary>
        /// Calls the DmVt_Save procedure for one row. The unit factors and accounts come from the
        /// sheet, while every price and stock limit is sent as 0.
        /// </summary>
        private static void DmVt_Save(DmVt dm, string Connect)
        {
            // Tạo đối tượng SqlConnection với mỗi lần truyền vào Connectstring
            using SqlConnection conn = new SqlConnection(Connect);
            // Khai báo SqlCommand để gọi CSDL
            SqlCommand com = new SqlCommand("DmVt_Save", conn);
            // Khai báo kiểu khai báo là StoredProcedure: thủ tục
            com.CommandType = System.Data.CommandType.StoredProcedure;
            // Truyền tham số vào SP (nếu có)
            com.Parameters.Add("@p_Moi_Sua", SqlDbType.Char, 1).Value = "M";
            com.Parameters.Add("@p_VTID", SqlDbType.SmallInt).Direction = ParameterDirection.Output;
            com.Parameters.Add("@p_Ma_Vt", SqlDbType.VarChar, 16).Value = ConvertFont.UtoTcvn(dm.Ma_Vt);
            com.Parameters.Add("@p_Ten_Vt", SqlDbType.VarChar, 64).Value = ConvertFont.UtoTcvn(dm.Ten_Vt);
            com.Parameters.Add("@p_Dvt", SqlDbType.VarChar, 8).Value = ConvertFont.UtoTcvn(dm.Dvt);
            com.Parameters.Add("@p_Loai_Vt", SqlDbType.VarChar, 64).Value = ConvertFont.UtoTcvn(dm.Loai_Vt);
            com.Parameters.Add("@p_He_So0", SqlDbType.Float, 5).Value = dm.He_So0;
            com.Parameters.Add("@p_Dvt0", SqlDbType.VarChar, 8).Value = ConvertFont.UtoTcvn(dm.Dvt0);
            com.Parameters.Add("@p_Gia_Ban0", SqlDbType.Float, 10).Value = 0;
            com.Parameters.Add("@p_Gia_Mua0", SqlDbType.Float, 10).Value = 0;
            com.Parameters.Add("@p_He_So1", SqlDbType.Float, 5).Value = dm.He_So1;
            com.Parameters.Add("@p_Dvt1", SqlDbType.VarChar, 8).Value = ConvertFont.UtoTcvn(dm.Dvt1); ;
            com.Parameters.Add("@p_Gia_Ban1", SqlDbType.Float, 10).Value = 0;
            com.Parameters.Add("@p_Gia_Mua1", SqlDbType.Float, 10).Value = 0;
            com.Parameters.Add("@p_He_So2", SqlDbType.Float, 5).Value = dm.He_So2;
            com.Parameters.Add("@p_Dvt2", SqlDbType.VarChar, 8).Value = ConvertFont.UtoTcvn(dm.Dvt2);
            com.Parameters.Add("@p_Gia_Ban2", SqlDbType.Float, 10).Value = 0;
            com.Parameters.Add("@p_Gia_Mua2", SqlDbType.Float, 10).Value = 0;
            // An empty or null group code falls back to "001"; any other value goes through
            // UtoTcvn.
            com.Parameters.Add("@p_Ma_Nh_Vt", SqlDbType.VarChar, 16).Value = (dm.Ma_Nh_Vt == "" || dm.Ma_Nh_Vt == null) ? "001" : ConvertFont.UtoTcvn(dm.Ma_Nh_Vt);
            com.Parameters.Add("@p_Stt_Nh_Vt", SqlDbType.VarChar, 2).Value = "01";
            com.Parameters.Add("@p_Gia_Mua", SqlDbType.Float, 10).Value = 0;
            com.Parameters.Add("@p_Gia_Ban", SqlDbType.Float, 10).Value = 0;
            com.Parameters.Add("@p_Sl_Ton_Min", SqlDbType.Float, 10).Value = 0;
            com.Parameters.Add("@p_Sl_Ton_Max", SqlDbType.Float, 10).Value = 0;
            com.Parameters.Add("@p_Tk_Vt", SqlDbType.VarChar, 10).Value = ConvertFont.UtoTcvn(dm.Tk_Vt);
            com.Parameters.Add("@p_Tk_Gv", SqlDbType.VarChar, 10).Value = ConvertFont.UtoTcvn(dm.Tk_Gv);

            com.Parameters.Add("@p_Tk_Dt", SqlDbType.VarChar, 10).Value = ConvertFont.UtoTcvn(dm.Tk_Dt);

            com.Parameters.Add("@p_Tk_Ck", SqlDbType.VarChar, 10).Value = ConvertFont.UtoTcvn(dm.Tk_Ck);
            com.Parameters.Add("@p_Tk_HBTL", SqlDbType.VarChar, 10).Value = ConvertFont.UtoTcvn(dm.Tk_HBTL);
            com.Parameters.Add("@p_Ma_Sp", SqlDbType.VarChar, 16).Value = ConvertFont.UtoTcvn(dm.Ma_Sp);
            com.Parameters.Add("@p_Ma_Nh_Dm", SqlDbType.VarChar, 16).Value = "";
            com.Parameters.Add("@p_Dinh_Chi", SqlDbType.VarChar, 16).Value = ConvertFont.UtoTcvn(dm.Dinh_Chi);
            com.Parameters.Add("@p_Ma_Loai1", SqlDbType.VarChar, 16).Value = ConvertFont.UtoTcvn(dm.Phan_Loai);
            com.Parameters.Add("@p_Ma_Loai2", SqlDbType.VarChar, 16).Value = "";
            com.Parameters.Add("@p_Ma_Loai3", SqlDbType.VarChar, 16).Value = "";
            // Tham số Output, nếu tạo SP(@p_Result as SMALLINT OUTPUT) thì ở đây cũng phải như vậy
            com.Parameters.Add("@p_Result", SqlDbType.SmallInt).Direction = ParameterDirection.Output;
            // Gọi hàm Open để kết nối CSDL
            conn.Open();
            com.ExecuteNonQuery();
            conn.Close();
        }
        /// <summary>
        /// Calls CdNTXT_Save for one row. The currency is fixed to VND, the quantity fills both
        /// So_Luong9 and So_Luong, and Thanh_Tien fills both Tien and Tien_Nt.
        /// </summary>
        private static void cdNtxt_Save(string Ma_DvCs, string Ngay,CdNtxt dm, string Connect)
        {
            // Tạo đối tượng SqlConnection với mỗi lần truyền vào Connectstring
            using SqlConnection conn = new SqlConnection(Connect);
            // Khai báo SqlCommand để gọi CSDL
            SqlCommand com = new SqlCommand("CdNTXT_Save", conn);
            // Khai báo kiểu khai báo là StoredProcedure: thủ tục
            com.CommandType = System.Data.CommandType.StoredProcedure;
            // Truyền tham số vào SP (nếu có)
            com.Parameters.Add("@p_Moi_Sua", SqlDbType.Char, 1).Value = "M";
            // A new Stt0 is drawn per row, so importing the same sheet twice gives different
            // numbers.
            com.Parameters.Add("@p_Stt0", SqlDbType.VarChar, 20).Value = CreateStt.Cong_Stt(Ma_DvCs, Connect);
            com.Parameters.Add("@p_Ma_DvCs", SqlDbType.VarChar, 2).Value = Ma_DvCs;
            com.Parameters.Add("@p_Ma_Tte", SqlDbType.VarChar, 3).Value = "VND";
            com.Parameters.Add("@p_Ma_Kho", SqlDbType.VarChar, 16).Value = ConvertFont.UtoTcvn(dm.Ma_Kho);
            com.Parameters.Add("@p_Ma_Vt", SqlDbType.VarChar, 16).Value = ConvertFont.UtoTcvn(dm.Ma_Vt);
            com.Parameters.Add("@p_Dvt", SqlDbType.VarChar, 8).Value = ConvertFont.UtoTcvn(dm.Dvt);
            com.Parameters.Add("@p_He_So9", SqlDbType.Float, 10).Value = Convert.ToDouble(dm.He_So);
            com.Parameters.Add("@p_So_Luong9", SqlDbType.Float, 20).Value = Convert.ToDouble(dm.So_Luong);
            com.Parameters.Add("@p_So_Luong", SqlDbType.Float, 20).Value = Convert.ToDouble(dm.So_Luong);
            com.Parameters.Add("@p_Tien", SqlDbType.Float, 20).Value = Convert.ToDouble(dm.Thanh_Tien);
            com.Parameters.Add("@p_Tien_Nt", SqlDbType.Float, 20).Value = Convert.ToDouble(dm.Thanh_Tien);
            // Every row of one import carries the Ngay passed to cdNtxt.
            com.Parameters.Add("@p_Ngay_Ct", SqlDbType.DateTime).Value = FlatDate.ConvertToDate(Ngay);
            // Tham số Output, nếu tạo SP(@p_Result as SMALLINT OUTPUT) thì ở đây cũng phải như vậy
            com.Parameters.Add("@p_Result", SqlDbType.SmallInt).Direction = ParameterDirection.Output;
            // Gọi hàm Open để kết nối CSDL
            conn.Open();
            com.ExecuteNonQuery();
            conn.Close();
        }
        /// <summary>
        /// Calls Cdk_Save for one row with the currency fixed to VND. Each of the four balances is
        /// sent twice, once plain and once as its "0" twin.
        /// </summary>
        private static void Cdk_Save(string Ma_DvCs, Cdk dm, string Connect)
        {
            // Tạo đối tượng SqlConnection với mỗi lần truyền vào Connectstring
            using SqlConnection conn = new SqlConnection(Connect);
            // Khai báo SqlCommand để gọi CSDL
            SqlCommand com = new SqlCommand("Cdk_Save", conn);
            // Khai báo kiểu khai báo là StoredProcedure: thủ tục
            com.CommandType = System.Data.CommandType.StoredProcedure;
            // Truyền tham số vào SP (nếu có)
            com.Parameters.Add("@p_Moi_Sua", SqlDbType.Char, 1).Value = "M";
            com.Parameters.Add("@p_CdkID", SqlDbType.SmallInt).Direction = ParameterDirection.Output;
            com.Parameters.Add("@p_Ma_DvCs", SqlDbType.VarChar, 2).Value = Ma_DvCs;
            com.Parameters.Add("@p_Tk", SqlDbType.VarChar, 10).Value = ConvertFont.UtoTcvn(dm.Tk);
            com.Parameters.Add("@p_Ma_Dt", SqlDbType.VarChar, 16).Value = ConvertFont.UtoTcvn(dm.Ma_Dt);
            com.Parameters.Add("@p_Ma_Tte", SqlDbType.VarChar, 3).Value = "VND";
            com.Parameters.Add("@p_Du_No", SqlDbType.Float, 20).Value = Convert.ToDouble(dm.Du_No);
            com.Parameters.Add("@p_Du_Co", SqlDbType.Float, 20).Value = Convert.ToDouble(dm.Du_Co);
            com.Parameters.Add("@p_Du_No_Nt", SqlDbType.Float, 20).Value = Convert.ToDouble(dm.Du_No_Nt);
            com.Parameters.Add("@p_Du_Co_Nt", SqlDbType.Float, 20).Value = Convert.ToDouble(dm.Du_Co_Nt);
            com.Parameters.Add("@p_Du_No0", SqlDbType.Float, 20).Value = Convert.ToDouble(dm.Du_No);
            com.Parameters.Add("@p_Du_Co0", SqlDbType.Float, 20).Value = Convert.ToDouble(dm.Du_Co);
            com.Parameters.Add("@p_Du_No_Nt0", SqlDbType.Float, 20).Value = Convert.ToDouble(dm.Du_No_Nt);
            com.Parameters.Add("@p_Du_Co_Nt0", SqlDbType.Float, 20).Value = Convert.ToDouble(dm.Du_Co_Nt);
            com.Parameters.Add("@p_Result", SqlDbType.SmallInt).Direction = ParameterDirection.Output;
            // Gọi hàm Open để kết nối CSDL
            conn.Open();
            com.ExecuteNonQuery();
            conn.Close();
        }
        /// <summary>
        /// Calls Ctk0_Save for one line. Dien_Giai, Tk, Ma_Dt, Ma_Sp and Ma_Km pass through
        /// UtoTcvn; No_Co and the numbers are sent as they are.
        /// </summary>
        private static void Ctk0_Save(Ctk0 dm, string Connect)
        {
            // Tạo đối tượng SqlConnection với mỗi lần truyền vào Connectstring
            using SqlConnection conn = new SqlConnection(Connect);
            // Khai báo SqlCommand để gọi CSDL
            SqlCommand com = new SqlCommand("Ctk0_Save", conn);
            // Khai báo kiểu khai báo là StoredProcedure: thủ tục
            com.CommandType = System.Data.CommandType.StoredProcedure;
            // Truyền tham số vào SP (nếu có)
            com.Parameters.Add("@p_Moi_Sua", SqlDbType.Char, 1).Value = "M";
            com.Parameters.Add("@p_Stt", SqlDbType.VarChar, 20).Value = dm.Stt;
            com.Parameters.Add("@p_Stt0", SqlDbType.VarChar, 20).Value = dm.Stt0;
            com.Parameters.Add("@p_Dien_Giai", SqlDbType.VarChar, 128).Value = ConvertFont.UtoTcvn(dm.Dien_Giai);
            com.Parameters.Add("@p_Desc_EN", SqlDbType.VarChar, 128).Value = "";
            com.Parameters.Add("@p_No_Co", SqlDbType.VarChar, 1).Value = dm.No_Co;
            com.Parameters.Add("@p_Tk", SqlDbType.VarChar, 10).Value = ConvertFont.UtoTcvn(dm.Tk);
            com.Parameters.Add("@p_Tien_Nt", SqlDbType.Float, 20).Value = Convert.ToDouble(dm.Tien_Nt);
            com.Parameters.Add("@p_Tien", SqlDbType.Float, 20).Value = Convert.ToDouble(dm.Tien);
            com.Parameters.Add("@p_Ma_Dt", SqlDbType.VarChar, 16).Value = ConvertFont.UtoTcvn(dm.Ma_Dt);
            com.Parameters.Add("@p_Ma_Sp", SqlDbType.VarChar, 16).Value = ConvertFont.UtoTcvn(dm.Ma_Sp);
            com.Parameters.Add("@p_Ma_Km", SqlDbType.VarChar, 16).Value = ConvertFont.UtoTcvn(dm.Ma_Km);
            // Convert.ToInt16 throws OverflowException when a voucher has more than 32767 lines.
            com.Parameters.Add("@p_Stt_Nv", SqlDbType.Int).Value = Convert.ToInt16(dm.Stt_Nv);
            com.Parameters.Add("@p_Result", SqlDbType.SmallInt).Direction = ParameterDirection.Output;
            // Gọi hàm Open để kết nối CSDL
            conn.Open();
            com.ExecuteNonQuery();
            conn.Close();
        }
        /// <summary>
        /// Calls Ctk_Save for one header with exchange rate 1 and Confirmed set.
        /// </summary>
        private static void Ctk_Save(Ctk dm, string Connect)
        {
            // Tạo đối tượng SqlConnection với mỗi lần truyền vào Connectstring
            using SqlConnection conn = new SqlConnection(Connect);
            // Khai báo SqlCommand để gọi CSDL
            SqlCommand com = new SqlCommand("Ctk_Save", conn);
            // Khai báo kiểu khai báo là StoredProcedure: thủ tục
            com.CommandType = System.Data.CommandType.StoredProcedure;
            // Truyền tham số vào SP (nếu có)
            com.Parameters.Add("@p_Moi_Sua", SqlDbType.Char, 1).Value = "M";
            com.Parameters.Add("@p_Stt", SqlDbType.VarChar, 20).Value = dm.Stt;
            com.Parameters.Add("@p_Ma_DvCs", SqlDbType.VarChar, 2).Value = dm.Ma_DvCs;
            com.Parameters.Add("@p_Ma_Ct", SqlDbType.VarChar, 2).Value = ConvertFont.UtoTcvn(dm.Ma_Ct);
            com.Parameters.Add("@p_Kieu_Ct", SqlDbType.VarChar, 1).Value = dm.Kieu_Ct;
            com.Parameters.Add("@p_Nh_Ct", SqlDbType.VarChar, 1).Value = dm.Nh_Ct;
            com.Parameters.Add("@p_So_Ct", SqlDbType.VarChar, 10).Value = ConvertFont.UtoTcvn(dm.So_Ct);
            com.Parameters.Add("@p_Ngay_Ct", SqlDbType.DateTime).Value = FlatDate.ConvertToDate(dm.Ngay_Ct);
            com.Parameters.Add("@p_Ma_Dt", SqlDbType.VarChar, 16).Value = ConvertFont.UtoTcvn(dm.Ma_Dt);
            com.Parameters.Add("@p_Ong_Ba", SqlDbType.VarChar, 64).Value = ConvertFont.UtoTcvn(dm.Ong_Ba);
            com.Parameters.Add("@p_Dia_Chi", SqlDbType.VarChar, 128).Value = ConvertFont.UtoTcvn(dm.Dia_Chi);
            com.Parameters.Add("@p_Dien_Giai0", SqlDbType.VarChar, 128).Value = ConvertFont.UtoTcvn(dm.Dien_Giai0);
            com.Parameters.Add("@p_Desc_EN0", SqlDbType.VarChar, 128).Value = "";
            com.Parameters.Add("@p_Ct_Di_Kem", SqlDbType.VarChar, 64).Value = "";
            com.Parameters.Add("@p_Ma_Tte", SqlDbType.VarChar, 64).Value = ConvertFont.UtoTcvn(dm.Ma_Tte);
            com.Parameters.Add("@p_Ty_Gia", SqlDbType.Float, 20).Value = 1;
            com.Parameters.Add("@p_Ma_Hd", SqlDbType.VarChar, 16).Value = ConvertFont.UtoTcvn(dm.Ma_Hd);
            com.Parameters.Add("@p_Ma_Bp", SqlDbType.VarChar, 16).Value = ConvertFont.UtoTcvn(dm.Ma_Bp);
            // Both TTien_VAT fields start as the voucher total; AddVAT later replaces them with
            // the tax total when a VAT record is written.
            com.Parameters.Add("@p_TTien_VAT0", SqlDbType.Float, 20).Value = Convert.ToDouble(dm.TTien);
            com.Parameters.Add("@p_TTien_VAT1", SqlDbType.Float, 20).Value = Convert.ToDouble(dm.TTien);
            com.Parameters.Add("@p_TTien_Nt", SqlDbType.Float, 20).Value = Convert.ToDouble(dm.TTien_Nt);
            com.Parameters.Add("@p_TTien", SqlDbType.Float, 20).Value = Convert.ToDouble(dm.TTien);
            com.Parameters.Add("@p_Confirmed", SqlDbType.Bit).Value = 1;

            com.Parameters.Add("@p_UserName", SqlDbType.VarChar).Value = dm.UserName;
            com.Parameters.Add("@p_Ma_Loai1", SqlDbType.VarChar, 16).Value = "";
            com.Parameters.Add("@p_Ma_Loai2", SqlDbType.VarChar, 16).Value = "";
            com.Parameters.Add("@p_Ma_Loai3", SqlDbType.VarChar, 16).Value = "";
            com.Parameters.Add("@p_IL_TTien", SqlDbType.Float, 20).Value = 0;
            com.Parameters.Add("@p_UN_TTien", SqlDbType.Float, 20).Value = 0;
            // Tham số Output, nếu tạo SP(@p_Result as SMALLINT OUTPUT) thì ở đây cũng phải như vậy
            com.Parameters.Add("@p_Result", SqlDbType.SmallInt).Direction = ParameterDirection.Output;
            // Gọi hàm Open để kết nối CSDL
            conn.Open();
            com.ExecuteNonQuery();
            conn.Close();
            // The output is read only after ExecuteNonQuery. A result of "1" runs the private
            // UpdateSoCai with "K", which calls the same UpdateSoCai procedure that Ctk runs again
            // later for this Stt.
            if (com.Parameters["@p_Result"].Value.ToString() == "1")
            {
                UpdateSoCai("K", dm.Stt, Connect);
            }
        }
        /// <summary>
        /// Inserts one Ctv header with a parameterised INSERT and then runs the posting procedure
        /// for it.
        /// </summary>
        private static void Ctv_Save(Ctv dm, string Connect)
        {
            using SqlConnection conn = new SqlConnection(Connect);
            // The connection is opened before the command is built; the using declaration closes
            // it even if the insert throws.
            conn.Open();
            // Column and parameter lists must stay in the same order and count, since the VALUES
            // list maps to columns by position.
            string mCmd = "INSERT INTO Ctv("
                    + "Stt" + "," + "Ma_DvCs" + "," + "Ma_Ct" + "," + "Nh_Ct" + ","
                    + "Ngay_Ct" + "," + "So_Ct" + "," + "Ma_HD" + "," + "Ma_Dt" + ","
                    + "Ong_Ba" + "," + "Dia_Chi" + "," + "Dien_Giai0" + "," + "Ma_Bp" + ","
                    + "Ma_Nx" + "," + "Ma_Km" + "," + "Ma_KhoN"
                    + "," + "TTien_Nt" + "," + "TTien_Nt0" + "," + "TTien_Nt3" + "," + "TTien_Nt2" + "," + "TTien_Nt4" + ","
                    + "TTien" + "," + "TTien0" + "," + "TTien3" + "," + "TTien2" + "," + "TTien4" + ","
                    + "Gia_Thue" + "," + "Thue_GTGT" + "," + "Ma_Tte" + "," + "Ty_Gia" + ","
                    + "Posted" + "," + "UserName" + "," + "Tk" + "," + "Tk2" + "," + "Tk3" + "," + "Tk_Du3" + ","
                    + "Ngay_Ct0" + "," + "So_Ct0" + "," + "So_Seri0" + "," + "Confirmed" + "," + "Kieu_Ct" + ")"
                    + " " + "VALUES" + "(" + "@p_Stt" + "," + "@p_Ma_DvCs" + "," + "@p_Ma_Ct" + "," + "@p_Nh_Ct" + ","
                    + "@p_Ngay_Ct" + "," + "@p_So_Ct" + "," + "@p_Ma_HD" + "," + "@p_Ma_Dt" + ","
                    + "@p_Ong_Ba" + "," + "@p_Dia_Chi" + "," + "@p_Dien_Giai0" + "," + "@p_Ma_Bp" + ","
                    + "@p_Ma_Nx" + "," + "@p_Ma_Km" + "," + "@p_Ma_KhoN" + ","
                    + "@p_TTien_Nt" + "," + "@p_TTien_Nt0" + "," + "@p_TTien_Nt3" + "," + "@p_TTien_Nt2" + "," + "@p_TTien_Nt4" + ","
                    + "@p_TTien" + "," + "@p_TTien0" + "," + "@p_TTien3" + "," + "@p_TTien2" + "," + "@p_TTien4" + ","
                    + "@p_Gia_Thue" + "," + "@p_Thue_GTGT" + "," + "@p_Ma_Tte" + "," + "@p_Ty_Gia" + ","
                    + "@p_Posted" + "," + "@p_UserName" + "," + "@p_Tk" + "," + "@p_Tk2" + "," + "@p_Tk3" + "," + "@p_Tk_Du3" + ","
                    + "@p_Ngay_Ct0" + "," + "@p_So_Ct0" + "," + "@p_So_Seri0" + "," + "@p_Confirmed" + "," + "@p_Kieu_Ct" + ")";
            // Moi_Sua
            using (var cmd = new SqlCommand(mCmd, conn))
            {
                cmd.Parameters.Add("@p_Moi_Sua", SqlDbType.VarChar, 1).Value = "M";
                cmd.Parameters.Add("@p_Stt", SqlDbType.VarChar, 20).Value = dm.Stt;
                cmd.Parameters.Add("@p_Ma_DvCs", SqlDbType.VarChar, 2).Value = dm.Ma_DvCs;
                // The size of 2 fits the header code CtV already cut to two characters.
                cmd.Parameters.Add("@p_Ma_Ct", SqlDbType.VarChar, 2).Value = dm.Ma_Ct;
                cmd.Parameters.Add("@p_Nh_Ct", SqlDbType.VarChar, 1).Value = dm.Nh_Ct;
                cmd.Parameters.Add("@p_Ngay_Ct", SqlDbType.DateTime).Value = FlatDate.ConvertToDate(dm.Ngay_Ct);
                cmd.Parameters.Add("@p_So_Ct", SqlDbType.VarChar, 10).Value = ConvertFont.UtoTcvn(dm.So_Ct);
                cmd.Parameters.Add("@p_Ngay_LC", SqlDbType.DateTime).Value = FlatDate.ConvertToDate(dm.Ngay_Ct);
                cmd.Parameters.Add("@p_So_LC", SqlDbType.VarChar, 10).Value = "";
                cmd.Parameters.Add("@p_Ma_HD", SqlDbType.VarChar, 16).Value = ConvertFont.UtoTcvn(dm.Ma_HD);
                cmd.Parameters.Add("@p_Ma_Dt", SqlDbType.VarChar, 16).Value = ConvertFont.UtoTcvn(dm.Ma_Dt);
                cmd.Parameters.Add("@p_Ong_Ba", SqlDbType.VarChar, 64).Value = ConvertFont.UtoTcvn(dm.Ong_Ba);
                cmd.Parameters.Add("@p_Dia_Chi", SqlDbType.VarChar, 128).Value = ConvertFont.UtoTcvn(dm.Dia_Chi);
                cmd.Parameters.Add("@p_Dien_Giai0", SqlDbType.VarChar, 128).Value = ConvertFont.UtoTcvn(dm.Dien_Giai0);
                cmd.Parameters.Add("@p_Desc_EN0", SqlDbType.VarChar, 1).Value = "";
                cmd.Parameters.Add("@p_Ma_Bp", SqlDbType.VarChar, 16).Value = ConvertFont.UtoTcvn(dm.Ma_Bp);
                cmd.Parameters.Add("@p_Ma_Nx", SqlDbType.VarChar, 16).Value = ConvertFont.UtoTcvn(dm.Ma_Nx);
                cmd.Parameters.Add("@p_Ma_Km", SqlDbType.VarChar, 16).Value = ConvertFont.UtoTcvn(dm.Ma_Km);
                cmd.Parameters.Add("@p_Ma_KhoN", SqlDbType.VarChar, 16).Value = ConvertFont.UtoTcvn(dm.Ma_KhoN);
                cmd.Parameters.Add("@p_Ma_VtN", SqlDbType.VarChar, 16).Value = "";
                cmd.Parameters.Add("@p_So_LuongN", SqlDbType.Float).Value = 0;

                cmd.Parameters.Add("@p_TTien_Nt", SqlDbType.Float).Value = Convert.ToDouble(dm.TTien_Nt);
                cmd.Parameters.Add("@p_TTien_Nt0", SqlDbType.Float).Value = Convert.ToDouble(dm.TTien_Nt0);
                cmd.Parameters.Add("@p_TTien_Nt3", SqlDbType.Float).Value = Convert.ToDouble(dm.TTien_Nt3);
                cmd.Parameters.Add("@p_TTien_Nt2", SqlDbType.Float).Value = Convert.ToDouble(dm.TTien_Nt2);
                cmd.Parameters.Add("@p_TTien_Nt4", SqlDbType.Float).Value = Convert.ToDouble(dm.TTien_Nt4);
                cmd.Parameters.Add("@p_TTien_Nt5", SqlDbType.Float).Value = 0;
                cmd.Parameters.Add("@p_TTien_Nt6", SqlDbType.Float).Value = 0;

                cmd.Parameters.Add("@p_TTien_Nt8", SqlDbType.Float).Value = 0;

                cmd.Parameters.Add("@p_TTien", SqlDbType.Float).Value = Convert.ToDouble(dm.TTien);
                cmd.Parameters.Add("@p_TTien0", SqlDbType.Float).Value = Convert.ToDouble(dm.TTien0);
                cmd.Parameters.Add("@p_TTien3", SqlDbType.Float).Value = Convert.ToDouble(dm.TTien3);
                cmd.Parameters.Add("@p_TTien2", SqlDbType.Float).Value = Convert.ToDouble(dm.TTien2);
                cmd.Parameters.Add("@p_TTien4", SqlDbType.Float).Value = Convert.ToDouble(dm.TTien4);
                cmd.Parameters.Add("@p_TTien5", SqlDbType.Float).Value = 0;
                cmd.Parameters.Add("@p_TTien6", SqlDbType.Float).Value = 0;

                cmd.Parameters.Add("@p_TTien8", SqlDbType.Float).Value = 0;

                cmd.Parameters.Add("@p_Gia_Thue", SqlDbType.VarChar, 1).Value = ConvertFont.UtoTcvn(dm.Gia_Thue);
                cmd.Parameters.Add("@p_Thue_GTGT", SqlDbType.Float, 1).Value = Convert.ToDouble(dm.Thue_GTGT);
                cmd.Parameters.Add("@p_Ma_Tte", SqlDbType.VarChar, 3).Value = dm.Ma_Tte;
                cmd.Parameters.Add("@p_Ty_Gia", SqlDbType.Float).Value = 1;

                cmd.Parameters.Add("@p_Loai_Ck", SqlDbType.VarChar, 1).Value = dm.Loai_Ck;

                cmd.Parameters.Add("@p_Ma_Loai1", SqlDbType.VarChar, 1).Value = "";
                cmd.Parameters.Add("@p_Ma_Loai2", SqlDbType.VarChar, 1).Value = "";
                cmd.Parameters.Add("@p_Ma_Loai3", SqlDbType.VarChar, 1).Value = "";

                // The header is inserted with Posted and Confirmed both set.
                cmd.Parameters.Add("@p_Posted", SqlDbType.Bit).Value = 1;
                cmd.Parameters.Add("@p_UserName", SqlDbType.VarChar, 8).Value = dm.UserName;

                cmd.Parameters.Add("@p_Tk", SqlDbType.VarChar, 8).Value = ConvertFont.UtoTcvn(dm.Tk);
                cmd.Parameters.Add("@p_Tk2", SqlDbType.VarChar, 8).Value = ConvertFont.UtoTcvn(dm.Tk2);
                cmd.Parameters.Add("@p_Tk3", SqlDbType.VarChar, 8).Value = ConvertFont.UtoTcvn(dm.Tk3);
                cmd.Parameters.Add("@p_Tk_Du3", SqlDbType.VarChar, 8).Value = ConvertFont.UtoTcvn(dm.Tk_Du3);
                cmd.Parameters.Add("@p_Tk4", SqlDbType.VarChar, 8).Value = ConvertFont.UtoTcvn(dm.Tk4);
                cmd.Parameters.Add("@p_Tk5", SqlDbType.VarChar, 8).Value = "";
                cmd.Parameters.Add("@p_Tk6", SqlDbType.VarChar, 8).Value = "";

                cmd.Parameters.Add("@p_Tk8", SqlDbType.VarChar, 8).Value = "";

                cmd.Parameters.Add("@p_Tien_Cash", SqlDbType.Float).Value = 0;
                cmd.Parameters.Add("@p_Han_Tt", SqlDbType.Float).Value = 0;

                cmd.Parameters.Add("@p_Ngay_Ct0", SqlDbType.DateTime).Value = FlatDate.ConvertToDate(dm.Ngay_Ct0);
                cmd.Parameters.Add("@p_So_Ct0", SqlDbType.VarChar, 10).Value = ConvertFont.UtoTcvn(dm.So_Ct0);
                // A null So_Seri0 becomes "", while So_Ct0 goes through UtoTcvn.
                cmd.Parameters.Add("@p_So_Seri0", SqlDbType.VarChar, 10).Value = (dm.So_Seri0 == null) ? "" : dm.So_Seri0;
                cmd.Parameters.Add("@p_Confirmed", SqlDbType.Bit).Value = 1;
                cmd.Parameters.Add("@p_Kieu_Ct", SqlDbType.VarChar, 1).Value = dm.Kieu_Ct;

                cmd.CommandType = System.Data.CommandType.Text;
                cmd.ExecuteNonQuery();
            }
            conn.Close();
            // Runs after the insert's connection is closed, using the "V" branch of the private
            // UpdateSoCai.
            UpdateSoCai( "V", dm.Stt, Connect);
        }
        /// <summary>
        /// Inserts one Ctv0 line with a parameterised INSERT. The codes are sent without UtoTcvn,
        /// and only Ma_Sp and Tk_Du2 are given "" for null.
        /// </summary>
        private static void Ctv0_Save(Ctv0 dm, string Connect)
        {
            using SqlConnection conn = new SqlConnection(Connect);
            conn.Open();
            string mCmd = "INSERT INTO Ctv0("
                                                + "Stt0" + "," + "Stt" + "," + "Ma_Kho" + "," + "Ma_Vt" + "," + "Dvt" + "," + "He_So9" + ","
                                                + "So_Luong9" + "," + "Gia_Nt9" + "," + "Gia9" + "," + "Tien_Nt9" + "," + "Tien9" + ","

                                                + "So_Luong" + "," + "Gia_Nt" + "," + "Gia" + "," + "Tien_Nt" + "," + "Tien" + ","
                                                + "Gia_Nt2" + "," + "Gia2" + "," + "Tien_Nt2" + "," + "Tien2" + ","
                                                + "Tien_Nt3" + "," + "Tien3" + ","
                                                + "Chiet_Khau" + "," + "Tien_Nt4" + "," + "Tien4" + ","
                                                + "Gia_Tb_TT" + "," + "Ma_Sp" + "," + "Tk" + "," + "Tk_Du" + "," + "Tk_Du2" + ")" + " "

                                                + "VALUES" + "(" + "@p_Stt0" + "," + "@p_Stt" + "," + "@p_Ma_Kho" + "," + "@p_Ma_Vt" + "," + "@p_Dvt" + "," + "@p_He_So9" + ","
                                                + "@p_So_Luong9" + "," + "@p_Gia_Nt9" + "," + "@p_Gia9" + "," + "@p_Tien_Nt9" + "," + "@p_Tien9" + ","

                                                + "@p_So_Luong" + "," + "@p_Gia_Nt" + "," + "@p_Gia" + "," + "@p_Tien_Nt" + "," + "@p_Tien" + ","
                                                + "@p_Gia_Nt2" + "," + "@p_Gia2" + "," + "@p_Tien_Nt2" + "," + "@p_Tien2" + ","
                                                + "@p_Tien_Nt3" + "," + "@p_Tien3" + ","
                                                + "@p_Chiet_Khau" + "," + "@p_Tien_Nt4" + "," + "@p_Tien4" + ","
                                                + "@p_Gia_Tb_TT" + "," + "@p_Ma_Sp" + "," + "@p_Tk" + "," + "@p_Tk_Du" + "," + "@p_Tk_Du2" + ")";
            // As in Ctv_Save, the column list and the VALUES list must stay aligned position by
            // position.
            using (var cmd = new SqlCommand(mCmd, conn))
            {
                cmd.Parameters.Add("@p_Stt0", SqlDbType.VarChar, 20).Value = dm.Stt0;
                cmd.Parameters.Add("@p_Stt", SqlDbType.VarChar, 20).Value = dm.Stt;
                cmd.Parameters.Add("@p_Ma_Kho", SqlDbType.VarChar, 10).Value = dm.Ma_Kho;
                cmd.Parameters.Add("@p_Ma_Vt", SqlDbType.VarChar, 16).Value = dm.Ma_Vt;
                cmd.Parameters.Add("@p_Dvt", SqlDbType.VarChar, 8).Value = dm.Dvt;
                cmd.Parameters.Add("@p_He_So9", SqlDbType.Float).Value = dm.He_So9;

                cmd.Parameters.Add("@p_So_Luong9", SqlDbType.Float).Value = dm.So_Luong9;
                cmd.Parameters.Add("@p_Gia_Nt9", SqlDbType.Float).Value = dm.Gia_Nt9;
                cmd.Parameters.Add("@p_Gia9", SqlDbType.Float).Value = dm.Gia9;
                cmd.Parameters.Add("@p_Tien_Nt9", SqlDbType.Float).Value = dm.Tien_Nt9;
                cmd.Parameters.Add("@p_Tien9", SqlDbType.Float).Value = dm.Tien9;

                cmd.Parameters.Add("@p_So_Luong", SqlDbType.Float).Value = dm.So_Luong;
                
                cmd.Parameters.Add("@p_Gia_Nt", SqlDbType.Float).Value = dm.Gia_Nt;
                cmd.Parameters.Add("@p_Gia", SqlDbType.Float).Value = dm.Gia;
                cmd.Parameters.Add("@p_Tien_Nt", SqlDbType.Float).Value = dm.Tien_Nt;
                cmd.Parameters.Add("@p_Tien", SqlDbType.Float).Value = dm.Tien;
                cmd.Parameters.Add("@p_Gia_Nt2", SqlDbType.Float).Value = dm.Gia_Nt2;
                cmd.Parameters.Add("@p_Gia2", SqlDbType.Float).Value = dm.Gia2;
                cmd.Parameters.Add("@p_Tien_Nt2", SqlDbType.Float).Value = dm.Tien_Nt2;
                cmd.Parameters.Add("@p_Tien2", SqlDbType.Float).Value = dm.Tien2;
                cmd.Parameters.Add("@p_Tien_Nt3", SqlDbType.Float).Value = dm.Tien_Nt3;
                cmd.Parameters.Add("@p_Tien3", SqlDbType.Float).Value = dm.Tien3;
                cmd.Parameters.Add("@p_Chiet_Khau", SqlDbType.Float).Value = dm.Chiet_Khau;
                cmd.Parameters.Add("@p_Tien_Nt4", SqlDbType.Float).Value = dm.Tien_Nt4;
                cmd.Parameters.Add("@p_Tien4", SqlDbType.Float).Value = dm.Tien4;

                cmd.Parameters.Add("@p_Tien_Nt5", SqlDbType.Float).Value = 0;
                cmd.Parameters.Add("@p_Tien5", SqlDbType.Float).Value = 0;
                cmd.Parameters.Add("@p_Tien_Nt6", SqlDbType.Float).Value = 0;
                cmd.Parameters.Add("@p_Tien6", SqlDbType.Float).Value = 0;

                cmd.Parameters.Add("@p_Thue_TTDB", SqlDbType.Float).Value = 0;

                cmd.Parameters.Add("@p_Tien_Nt8", SqlDbType.Float).Value = 0;
                cmd.Parameters.Add("@p_Tien8", SqlDbType.Float).Value = 0;

                cmd.Parameters.Add("@p_Tien_Cash", SqlDbType.Float).Value = 0;

                cmd.Parameters.Add("@p_Gia_Tb_Tt", SqlDbType.Char, 1).Value = dm.Gia_Tb_TT;
                cmd.Parameters.Add("@p_Ma_Sp", SqlDbType.VarChar, 16).Value = (dm.Ma_Sp == null) ? "" : dm.Ma_Sp;
                cmd.Parameters.Add("@p_Tk", SqlDbType.VarChar, 10).Value = dm.Tk;
                cmd.Parameters.Add("@p_Tk_Du", SqlDbType.VarChar, 10).Value = dm.Tk_Du;
                cmd.Parameters.Add("@p_Tk_Du2", SqlDbType.VarChar, 10).Value = (dm.Tk_Du2 == null) ? "" : dm.Tk_Du2;

                cmd.Parameters.Add("@p_Tk_Du4", SqlDbType.VarChar, 10).Value = "";
                cmd.Parameters.Add("@p_Tk_Du5", SqlDbType.VarChar, 10).Value = "";
                cmd.Parameters.Add("@p_Tk_Du6", SqlDbType.VarChar, 10).Value = "";
                cmd.Parameters.Add("@p_Tk_Du8", SqlDbType.VarChar, 10).Value = "";


                cmd.CommandType = System.Data.CommandType.Text;
                cmd.ExecuteNonQuery();
            }
            conn.Close();
        }
         /// <summary>
         /// Private overload keyed by Ct: "V" runs UpdateSoCaiV with Kieu "2" and a fixed user
         /// name, and any other value runs UpdateSoCai with only the Stt.
         /// </summary>
         private static void UpdateSoCai(string Ct, string Stt, string Connect)
        {
            using SqlConnection conn = new SqlConnection(Connect);
            SqlCommand com;
            if (Ct == "V")
            {
                com = new SqlCommand("UpdateSoCaiV", conn);
                com.CommandType = System.Data.CommandType.StoredProcedure;
                // Kieu and UserName are fixed, so every Ctv header posted by this import uses the
                // same two values.
                com.Parameters.Add("@p_Kieu", SqlDbType.VarChar, 1).Value = "2";
                com.Parameters.Add("@p_Stt", SqlDbType.VarChar, 20).Value = Stt;
                com.Parameters.Add("@p_UserName", SqlDbType.VarChar, 8).Value = "ADMIN";
            }
            else
            {
                // This branch runs the same procedure, with the same parameter, as the public
                // two-argument UpdateSoCai.
                com = new SqlCommand("UpdateSoCai", conn);
                com.Parameters.Add("@p_Stt", SqlDbType.VarChar, 20).Value = Stt;
                com.CommandType = System.Data.CommandType.StoredProcedure;
            }
            conn.Open();
            com.ExecuteNonQuery();
            conn.Close();

        }
    }
}
