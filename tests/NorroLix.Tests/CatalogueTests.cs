/*
 * Runs the catalogue and opening-balance imports of ReadXls end to end: each test writes a small
 * workbook with Sheet, passes its path and Db.Conn to one import, checks the code it returns and
 * reads the saved rows back with SQL. xUnit builds a new instance for every test, so the
 * constructor's Db.Clear runs before each one.
 */
using System;
using Xunit;

namespace NorroLix.Tests
{
    /// <summary>The catalogue and opening-balance imports, and the rules every import shares.</summary>
    public class CatalogueTests
    {
        public CatalogueTests()
        {
            Db.Clear();
        }

        [Fact]
        public void DmDt_saves_partners_in_Tcvn3()
        {
            string file = Sheet.Xlsx(new[] { "Ma_Dt", "Ten_Dt", "Dia_Chi", "Phone", "Ms_Thue", "Ten_Nk", "Han_Tt" },
                new object[] { "KH01", "Công ty Bảo Thắng", "Hà Nội", null, "0101234567", "Vietcombank", 30 });

            Assert.Equal("0", ReadXls.DmDt(file, Db.Conn));

            var row = Db.Row("SELECT * FROM DmDt");
            // The expected text is what ConvertFont.UtoTcvn gives for the sheet's Vietnamese text,
            // so the name and address must be stored converted, not as Unicode.
            Assert.Equal("C\u00ABng ty B\u00B6o Th\u00BEng", row["Ten_Dt"]);
            Assert.Equal("H\u00B5 N\u00E9i", row["Dia_Chi"]);
            // The null Phone cell comes back as an empty string, not NULL.
            Assert.Equal("", row["Phone"]);
            // The sheet's Ten_Nk value lands in the Dc_Nh column.
            Assert.Equal("Vietcombank", row["Dc_Nh"]);
            Assert.Equal(30.0, row["Han_Tt"]);
            Assert.Equal("01", row["Stt_Nh_Dt"]);
        }

        [Fact]
        public void DmDt_reads_an_xls_workbook()
        {
            // The .xls workbook is read from a data folder beside the test binaries, so it has to
            // be copied to the build output.
            string file = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "DmDt.xls");

            Assert.Equal("0", ReadXls.DmDt(file, Db.Conn));

            var row = Db.Row("SELECT * FROM DmDt");
            Assert.Equal("C\u00ABng ty B\u00B6o Th\u00BEng", row["Ten_Dt"]);
            Assert.Equal("", row["Phone"]);
            Assert.Equal(45.0, row["Han_Tt"]);
        }

        [Fact]
        public void DmVt_saves_items_and_files_an_item_without_group_under_001()
        {
            string file = Sheet.Xlsx(new[] { "Ma_Vt", "Ten_Vt", "Dvt", "He_So1", "Tk_Vt", "Tk_Gv", "Ma_Nh_Vt" },
                new object[] { "VT01", "Thép", "kg", 1000, "156", "632", null },
                new object[] { "VT02", "Xi măng", "bao", 50, "152", "621", "NVL" });

            Assert.Equal("0", ReadXls.DmVt(file, Db.Conn));

            var rows = Db.Rows("SELECT * FROM DmVt ORDER BY Ma_Vt");
            Assert.Equal(2, rows.Count);
            Assert.Equal("Th\u00D0p", rows[0]["Ten_Vt"]);
            // VT01's null group is saved as "001", while VT02 keeps its NVL.
            Assert.Equal("001", rows[0]["Ma_Nh_Vt"]);
            Assert.Equal("NVL", rows[1]["Ma_Nh_Vt"]);
            Assert.Equal(1000.0, rows[0]["He_So1"]);
            Assert.Equal("632", rows[0]["Tk_Gv"]);
        }

        [Fact]
        public void Cdk_saves_opening_balances_for_the_unit_given_in_VND()
        {
            string file = Sheet.Xlsx(new[] { "Ma_DvCs", "Tk", "Ma_Dt", "Ma_Tte", "Du_No", "Du_Co", "Du_No_Nt" },
                new object[] { "99", "131", "KH01", "USD", 5000000, null, 200 },
                new object[] { "99", "331", "NCC01", "USD", null, 3000000, null });

            Assert.Equal("0", ReadXls.Cdk("01", file, Db.Conn));

            var rows = Db.Rows("SELECT * FROM Cdk ORDER BY Tk");
            Assert.Equal(2, rows.Count);
            // The sheet's unit 99 and currency USD are both replaced: the unit by the argument
            // "01", the currency by VND.
            Assert.Equal("01", rows[0]["Ma_DvCs"]);
            Assert.Equal("VND", rows[0]["Ma_Tte"]);
            Assert.Equal(5000000.0, rows[0]["Du_No"]);
            // Du_No 5,000,000 is copied to Du_No0 and Du_No_Nt 200 to Du_No_Nt0; the first row's
            // null Du_Co reads 0, and the second row's 3,000,000 credit reaches Du_Co0.
            Assert.Equal(5000000.0, rows[0]["Du_No0"]);
            Assert.Equal(200.0, rows[0]["Du_No_Nt0"]);
            Assert.Equal(0.0, rows[0]["Du_Co"]);
            Assert.Equal(3000000.0, rows[1]["Du_Co0"]);
        }

        [Fact]
        public void CdNtxt_saves_opening_stock_on_the_date_given_with_a_serial_per_row()
        {
            string file = Sheet.Xlsx(new[] { "Ma_Kho", "Ma_Vt", "Ten_Vt", "Dvt", "He_So", "So_Luong", "Thanh_Tien" },
                new object[] { "K1", "VT01", "Thép", "kg", 1, 100, 1500000 },
                new object[] { "K1", "VT02", "Xi măng", "bao", 1, 20, 1800000 });

            Assert.Equal("0", ReadXls.cdNtxt("01", "ADMIN", "01/01/2021", file, Db.Conn));

            var rows = Db.Rows("SELECT * FROM CdNTXT ORDER BY Ma_Vt");
            Assert.Equal(2, rows.Count);
            // Each row gets its own Stt0, beginning with the unit code 01.
            Assert.NotEqual(rows[0]["Stt0"], rows[1]["Stt0"]);
            Assert.StartsWith("01", (string)rows[0]["Stt0"]);
            Assert.Equal(new DateTime(2021, 1, 1), rows[0]["Ngay_Ct"]);
            // So_Luong 100 lands in So_Luong9 and Thanh_Tien 1,500,000 in Tien_Nt; Ma_Tte, absent
            // from the sheet, is VND.
            Assert.Equal(100.0, rows[0]["So_Luong9"]);
            Assert.Equal(1500000.0, rows[0]["Tien_Nt"]);
            Assert.Equal("VND", rows[1]["Ma_Tte"]);
        }

        [Fact]
        public void Every_import_refuses_a_file_that_is_not_Excel_and_does_nothing_for_an_empty_path()
        {
            // A .csv path must give "-1" from every import and an empty path "0"; afterwards only
            // Ctv, Ctk and Cdk are checked to be empty.
            foreach (string file in new[] { "sheet.csv", "" })
            {
                string expected = file == "" ? "0" : "-1";
                Assert.Equal(expected, ReadXls.CtV("01", "ADMIN", file, Db.Conn));
                Assert.Equal(expected, ReadXls.Ctk("01", "ADMIN", file, Db.Conn));
                Assert.Equal(expected, ReadXls.Cdk("01", file, Db.Conn));
                Assert.Equal(expected, ReadXls.cdNtxt("01", "ADMIN", "01/01/2021", file, Db.Conn));
                Assert.Equal(expected, ReadXls.DmDt(file, Db.Conn));
                Assert.Equal(expected, ReadXls.DmVt(file, Db.Conn));
            }
            Assert.Empty(Db.Rows("SELECT Stt FROM Ctv UNION ALL SELECT Stt FROM Ctk UNION ALL SELECT Tk FROM Cdk"));
        }

        [Fact]
        public void An_upper_case_XLSX_extension_is_read()
        {
            // An upper-case .XLSX extension must still count as Excel; the Guid gives each run its
            // own file in the temp folder.
            string file = Sheet.Write(System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".XLSX"),
                new[] { "Ma_Dt", "Ten_Dt" }, new object[] { "KH02", "An" });

            Assert.Equal("0", ReadXls.DmDt(file, Db.Conn));
            Assert.Equal("An", Db.Row("SELECT Ten_Dt FROM DmDt")["Ten_Dt"]);
        }
    }
}
