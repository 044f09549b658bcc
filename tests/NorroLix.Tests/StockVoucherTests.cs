/*
 * Drives ReadXls.CtV with generated sheets and checks every table it fills: voucher headers in
 * Ctv, lines in Ctv0, VAT records in CtVAT and ledger postings in SoCai. The constructor seeds two
 * partners and one item, VT01; the item VT02 has no DmVt row. Headers are joined to their lines,
 * VAT records and postings through Stt. The tests cover a taxed receipt, a taxed sale whose
 * amounts land in the second columns, and an untaxed issue split into three vouchers by code, date
 * and number.
 */
using System;
using System.Linq;
using Xunit;

namespace NorroLix.Tests
{
    /// <summary>ReadXls.CtV: stock vouchers, their lines, VAT records and ledger postings.</summary>
    public class StockVoucherTests
    {
        /// <summary>
        /// Sheet writes cells by position, so every row below must follow this column order; a row
        /// shorter than the headers leaves the trailing columns blank.
        /// </summary>
        static readonly string[] Headers =
        {
            "Ma_Ct", "Ngay_Ct", "So_Ct", "Ma_Dt", "Dien_Giai", "Tk", "Ma_Vt", "Tk_Du", "Tk_Du2", "Ma_Kho", "So_Luong",
            "Don_Gia", "Thanh_Tien", "Tien_Thue", "Thue_GTGT", "Tk_VAT", "Tk_Du_VAT", "Ngay_VAT", "So_VAT", "Ky_Hieu"
        };

        public StockVoucherTests()
        {
            Db.Clear();
            // Both partners come with a name and a tax code, which the VAT record copies.
            Db.Exec("INSERT INTO DmDt (Ma_Dt, Ten_Dt, Ms_Thue) VALUES ('NCC01', 'Cty A', '0101'), ('KH01', 'Cty B', '0202')");
            Db.Exec("INSERT INTO DmVt (Ma_Vt, Tk_Vt, Tk_Gv) VALUES ('VT01', '156', '632')");
        }

        [Fact]
        public void A_receipt_with_tax_gives_header_lines_VAT_record_and_balanced_postings()
        {
            var date = new DateTime(2020, 7, 3);
            // Both rows share code, date and number, so they form one voucher with two lines. The
            // date is a real date cell, while Ngay_VAT is month-first text.
            string file = Sheet.Xlsx(Headers,
                new object[] { "PN", date, "PN01", "NCC01", "Nhập hàng", "331", "VT01", "156", null, "K1", 10, 1000, 10000, 1000, 10, "1331", "331", "07/05/2020", "0001234", "AA/20E" },
                new object[] { "PN", date, "PN01", "NCC01", "Nhập hàng", "331", "VT02", "156", null, "K1", 5, 2000, 10000, 1000, 10, "1331", "331", "07/05/2020", "0001234", "AA/20E" });

            // CtV returns "0" when the import succeeds.
            Assert.Equal("0", ReadXls.CtV("01", "ADMIN", file, Db.Conn));

            var h = Db.Row("SELECT * FROM Ctv");
            string stt = (string)h["Stt"];
            Assert.Equal("PN", h["Ma_Ct"]);
            Assert.Equal("K", h["Kieu_Ct"]);
            Assert.Equal("1", h["Nh_Ct"]);
            Assert.Equal(date, h["Ngay_Ct"]);
            Assert.Equal(new DateTime(2020, 7, 5), h["Ngay_Ct0"]);
            // TTien adds the two lines' amounts, 10000 + 10000 = 20000; the VAT totals add 1000 +
            // 1000 = 2000; TTien0 is 20000 + 2000 = 22000.
            Assert.Equal(20000.0, h["TTien"]);
            Assert.Equal(22000.0, h["TTien0"]);
            Assert.Equal(2000.0, h["TTien_VAT0"]);
            Assert.Equal(2000.0, h["TTien_VAT1"]);
            // The description is stored in TCVN3, as mapped by ConvertFont.UtoTcvn.
            Assert.Equal("Nh\u00CBp h\u00B5ng", h["Dien_Giai0"]);

            var lines = Db.Rows("SELECT * FROM Ctv0 ORDER BY Ma_Vt");
            Assert.Equal(2, lines.Count);
            Assert.All(lines, l => Assert.Equal(stt, l["Stt"]));
            Assert.Equal(10000.0, lines[1]["Tien"]);
            Assert.Equal("156", lines[0]["Tk_Du"]);
            Assert.Equal("K", lines[0]["Gia_Tb_TT"]);

            // Only one VAT record is written per voucher, with the summed amount and tax. "N"
            // marks 1331 as the debit side.
            var vat = Db.Row("SELECT * FROM CtVAT");
            Assert.Equal(stt, vat["Stt"]);
            Assert.Equal("1331", vat["Tk"]);
            Assert.Equal("331", vat["Tk_Du"]);
            Assert.Equal("N", vat["No_Co"]);
            Assert.Equal(20000.0, vat["Tien"]);
            Assert.Equal(2000.0, vat["Tien3"]);
            Assert.Equal("Cty A", vat["Ten_DtGTGT"]);
            Assert.Equal("0101", vat["Ma_DtGTGT"]);

            var ledger = Db.Rows("SELECT * FROM SoCai WHERE Stt = '" + stt + "'");
            // Each line posts 156 against 331 on both sides, 4 rows, and the VAT adds a 1331/331
            // pair, 2 rows. Debits are therefore 20000 + 2000 = 22000, equal to the credits.
            Assert.Equal(6, ledger.Count);
            Assert.Equal(22000.0, ledger.Sum(r => (double)r["Ps_No"]));
            Assert.Equal(22000.0, ledger.Sum(r => (double)r["Ps_Co"]));
            Assert.Equal(20000.0, ledger.Where(r => (string)r["Tk"] == "156").Sum(r => (double)r["Ps_No"]));
            Assert.Contains(ledger, r => (string)r["Tk"] == "1331" && (string)r["Tk_Du"] == "331" && (double)r["Ps_No"] == 2000);
            Assert.Contains(ledger, r => (string)r["Tk"] == "331" && (string)r["Tk_Du"] == "1331" && (double)r["Ps_Co"] == 2000);
        }

        [Fact]
        public void A_sale_moves_amounts_to_the_second_columns_and_takes_item_accounts_from_DmVt()
        {
            // Here the voucher date is month-first text rather than a date cell; Tk_Du is left
            // null while Tk_Du2 is set.
            string file = Sheet.Xlsx(Headers,
                new object[] { "HD", "07/10/2020", "HD01", "KH01", "Bán hàng", "131", "VT01", null, "511", "K1", 2, 500, 1000, 100, 10, "33311", "131", "07/10/2020", "0000099", "BB/20E" });

            Assert.Equal("0", ReadXls.CtV("01", "ADMIN", file, Db.Conn));

            var h = Db.Row("SELECT * FROM Ctv");
            Assert.Equal("2", h["Nh_Ct"]);
            Assert.Equal(0.0, h["TTien"]);
            Assert.Equal(1000.0, h["TTien2"]);
            // On a sale the sheet's Tk lands in Tk2 and the header's Tk stays empty.
            Assert.Equal("", h["Tk"]);
            Assert.Equal("131", h["Tk2"]);
            Assert.Equal("131", h["Tk3"]);
            Assert.Equal("33311", h["Tk_Du3"]);

            var l = Db.Row("SELECT * FROM Ctv0");
            Assert.Equal(0.0, l["Tien"]);
            Assert.Equal(1000.0, l["Tien2"]);
            Assert.Equal(500.0, l["Gia2"]);
            // Tk and Tk_Du come from VT01's Tk_Gv and Tk_Vt in DmVt, not from the sheet; Gia2 is
            // the unit price, 500.
            Assert.Equal("632", l["Tk"]);
            Assert.Equal("156", l["Tk_Du"]);
            Assert.Equal("511", l["Tk_Du2"]);

            var vat = Db.Row("SELECT * FROM CtVAT");
            Assert.Equal("33311", vat["Tk"]);
            Assert.Equal("131", vat["Tk_Du"]);
            Assert.Equal("C", vat["No_Co"]);

            var ledger = Db.Rows("SELECT * FROM SoCai");
            // Four rows: the 131/511 pair for the sale and the 33311/131 pair for the VAT, with
            // 33311 credited 100.
            Assert.Equal(4, ledger.Count);
            Assert.Contains(ledger, r => (string)r["Tk"] == "131" && (string)r["Tk_Du"] == "511" && (double)r["Ps_No"] == 1000);
            Assert.Contains(ledger, r => (string)r["Tk"] == "511" && (string)r["Tk_Du"] == "131" && (double)r["Ps_Co"] == 1000);
            Assert.Contains(ledger, r => (string)r["Tk"] == "33311" && (double)r["Ps_Co"] == 100);
        }

        [Fact]
        public void Lines_are_grouped_by_code_date_and_number_and_untaxed_vouchers_get_no_VAT_record()
        {
            // The first two rows share code, date and number. The third differs only by date. The
            // fourth has the same date and number as the third but a different code. None fills
            // the tax columns.
            string file = Sheet.Xlsx(Headers,
                new object[] { "PXT", "07/03/2020", "PX01", null, "Xuất", "621", "VT01", "152", null, "K1", 1, 100, 100 },
                new object[] { "PXT", "07/03/2020", "PX01", null, "Xuất", "621", "VT02", "152", null, "K1", 2, 100, 200 },
                new object[] { "PXT", "07/04/2020", "PX01", null, "Xuất", "621", "VT01", "152", null, "K1", 3, 100, 300 },
                new object[] { "PXNVL", "07/04/2020", "PX01", null, "Xuất", "621", "VT02", "152", null, "K1", 4, 100, 400 });

            Assert.Equal("0", ReadXls.CtV("01", "ADMIN", file, Db.Conn));

            var headers = Db.Rows("SELECT * FROM Ctv ORDER BY Ngay_Ct, Kieu_Ct");
            // The result is three vouchers. PXT and PXNVL both give Ma_Ct "PX" but differ in
            // Kieu_Ct, so on 4 July the PXNVL voucher sorts before the PXT voucher of kind "V".
            Assert.Equal(3, headers.Count);
            Assert.Equal("PX", headers[0]["Ma_Ct"]);
            Assert.Equal("V", headers[0]["Kieu_Ct"]);
            Assert.Equal(300.0, headers[0]["TTien"]);
            // Lines per voucher come out as 2, 1 and 1; the first voucher totals 100 + 200 = 300.
            Assert.Equal(new[] { 2, 1, 1 }, headers.Select(h => Db.Rows("SELECT * FROM Ctv0 WHERE Stt = '" + h["Stt"] + "'").Count));
            Assert.Empty(Db.Rows("SELECT * FROM CtVAT"));
            // With the tax cells blank, no CtVAT row is written and the header's VAT total stays
            // NULL.
            Assert.Null(headers[0]["TTien_VAT0"]);

            // headers[2] is the 4 July PXT voucher, with 300; its postings debit 621 and credit
            // 152.
            var issue = Db.Rows("SELECT * FROM SoCai WHERE Stt = '" + headers[2]["Stt"] + "'");
            Assert.Contains(issue, r => (string)r["Tk"] == "621" && (string)r["Tk_Du"] == "152" && (double)r["Ps_No"] == 300);
            Assert.Contains(issue, r => (string)r["Tk"] == "152" && (double)r["Ps_Co"] == 300);
        }
    }
}
