/*
 * Checks what ReadXls.Ctk saves from sheet lines (the voucher in Ctk, its entries in Ctk0, VAT
 * records in CtVAT and ledger rows in SoCai), and calls AddVAT, UpdateCtv and UpdateSoCai directly
 * in the last two tests. xUnit builds a new instance per test, so each starts after Db.Clear with
 * a single partner, NCC01, named "Cty A", which the VAT record is expected to copy.
 */
using System.Linq;
using Xunit;

namespace NorroLix.Tests
{
    /// <summary>ReadXls.Ctk and what it rests on: AddVAT, UpdateCtk, UpdateCtv and UpdateSoCai.</summary>
    public class GeneralVoucherTests
    {
        /// <summary>
        /// Rows below give their values in this order; some stop early, after Tien or after
        /// Dien_Giai.
        /// </summary>
        static readonly string[] Headers =
        {
            "Ma_Ct", "Ngay_Ct", "So_Ct", "Ma_Dt", "Dien_Giai0", "Tk_No", "Tk_Co", "Tien_Nt", "Tien", "Ma_Km", "Ma_Sp",
            "Dien_Giai", "Ngay_VAT", "So_VAT", "Ky_Hieu"
        };

        public GeneralVoucherTests()
        {
            Db.Clear();
            Db.Exec("INSERT INTO DmDt (Ma_Dt, Ten_Dt, Ms_Thue) VALUES ('NCC01', 'Cty A', '0101')");
        }

        [Fact]
        public void A_purchase_line_pair_gives_four_entries_a_VAT_record_and_one_posting()
        {
            // Both lines share So_Ct PC01, so they form one voucher: a 1,000,000 purchase on
            // 156/331 and its 100,000 tax on 1331/331.
            string file = Sheet.Xlsx(Headers,
                new object[] { "PC", "07/03/2020", "PC01", "NCC01", "Mua hàng", "156", "331", 1000000, 1000000, null, null, "Hàng", "07/03/2020", "0001", "AA" },
                new object[] { "PC", "07/03/2020", "PC01", "NCC01", "Mua hàng", "1331", "331", 100000, 100000, null, null, "Thuế", "07/03/2020", "0001", "AA" });

            Assert.Equal("0", ReadXls.Ctk("01", "ADMIN", file, Db.Conn));

            var h = Db.Row("SELECT * FROM Ctk");
            string stt = (string)h["Stt"];
            Assert.Equal("2", h["Nh_Ct"]);
            // TTien adds both lines, 1,000,000 + 100,000 = 1,100,000, while the two VAT totals
            // hold only the tax line's 100,000.
            Assert.Equal(1100000.0, h["TTien"]);
            Assert.Equal(100000.0, h["TTien_VAT0"]);
            Assert.Equal(100000.0, h["TTien_VAT1"]);

            var entries = Db.Rows("SELECT * FROM Ctk0 WHERE Stt = '" + stt + "' ORDER BY Stt_Nv");
            // Stt_Nv is a boxed long, so it is unboxed to long before the cast; unboxing straight
            // to int would throw. Each line gives a debit entry, then a credit one.
            Assert.Equal(new[] { 1, 2, 3, 4 }, entries.Select(e => (int)(long)e["Stt_Nv"]));
            Assert.Equal(new[] { "N", "C", "N", "C" }, entries.Select(e => (string)e["No_Co"]));
            Assert.Equal(new[] { "156", "331", "1331", "331" }, entries.Select(e => (string)e["Tk"]));

            var vat = Db.Row("SELECT * FROM CtVAT");
            Assert.Equal("1331", vat["Tk"]);
            Assert.Equal("331", vat["Tk_Du"]);
            Assert.Equal("N", vat["No_Co"]);
            // Tien is the other line's 1,000,000, the base of the tax, Tien3 the tax, and
            // Thue_GTGT the rate, 100,000 / 1,000,000 = 10 percent.
            Assert.Equal(1000000.0, vat["Tien"]);
            Assert.Equal(100000.0, vat["Tien3"]);
            Assert.Equal(10.0, vat["Thue_GTGT"]);
            Assert.Equal("Cty A", vat["Ten_DtGTGT"]);

            var ledger = Db.Rows("SELECT * FROM SoCai ORDER BY ID");
            Assert.Equal(4, ledger.Count);
            // Each ledger row's Tk_Du is the opposite account of its entry (entries 156, 331,
            // 1331, 331), and debits and credits both sum to 1,100,000.
            Assert.Equal(new[] { "331", "156", "331", "1331" }, ledger.Select(r => (string)r["Tk_Du"]));
            Assert.Equal(1100000.0, ledger.Sum(r => (double)r["Ps_No"]));
            Assert.Equal(1100000.0, ledger.Sum(r => (double)r["Ps_Co"]));
        }

        [Fact]
        public void Partner_expense_and_product_codes_stay_only_on_accounts_that_DmTk_flags()
        {
            // The flags decide which codes an entry keeps: 331, flagged C, K, K, keeps only its
            // partner, and 642, flagged K, C, C, only its expense and product codes.
            Db.Exec("INSERT INTO DmTk VALUES ('331', 'C', 'K', 'K'), ('642', 'K', 'C', 'C')");
            string file = Sheet.Xlsx(Headers,
                new object[] { "PK", "07/03/2020", "PK01", "NCC01", "Chi phí", "642", "331", 500, 500, "KM1", "SP1", "Phí" });

            Assert.Equal("0", ReadXls.Ctk("01", "ADMIN", file, Db.Conn));

            Assert.Equal("3", Db.Row("SELECT Nh_Ct FROM Ctk")["Nh_Ct"]);
            var debit = Db.Row("SELECT * FROM Ctk0 WHERE Tk = '642'");
            var credit = Db.Row("SELECT * FROM Ctk0 WHERE Tk = '331'");
            Assert.Equal("", debit["Ma_Dt"]);
            Assert.Equal("KM1", debit["Ma_Km"]);
            Assert.Equal("SP1", debit["Ma_Sp"]);
            Assert.Equal("NCC01", credit["Ma_Dt"]);
            Assert.Equal("", credit["Ma_Km"]);
            Assert.Equal("", credit["Ma_Sp"]);
        }

        [Fact]
        public void Output_tax_is_a_credit_and_the_next_voucher_starts_with_cleared_totals()
        {
            // The first two lines are voucher PT01, a 1,000 sale with 100 of output tax on 33311;
            // the third is a separate voucher, PT02, of 700.
            string file = Sheet.Xlsx(Headers,
                new object[] { "PT", "07/03/2020", "PT01", "NCC01", "Bán", "131", "511", 1000, 1000 },
                new object[] { "PT", "07/03/2020", "PT01", "NCC01", "Bán", "131", "33311", 100, 100 },
                new object[] { "PT", "07/04/2020", "PT02", "NCC01", "Thu", "111", "131", 700, 700 });

            Assert.Equal("0", ReadXls.Ctk("01", "ADMIN", file, Db.Conn));

            var vat = Db.Row("SELECT * FROM CtVAT");
            // A tax account on the credit side gives a credit VAT record, at 100 / 1,000 = 10
            // percent.
            Assert.Equal("C", vat["No_Co"]);
            Assert.Equal("33311", vat["Tk"]);
            Assert.Equal("131", vat["Tk_Du"]);
            Assert.Equal(1000.0, vat["Tien"]);
            Assert.Equal(10.0, vat["Thue_GTGT"]);
            var second = Db.Row("SELECT * FROM Ctk WHERE So_Ct = 'PT02'");
            Assert.Equal("1", second["Nh_Ct"]);
            // PT02's VAT total is its own 700, with nothing carried from PT01's 100, and its
            // single line posts two ledger rows.
            Assert.Equal(700.0, second["TTien_VAT0"]);
            Assert.Equal(2, Db.Rows("SELECT * FROM SoCai WHERE Stt = '" + second["Stt"] + "'").Count);
        }

        [Fact]
        public void AddVAT_saves_the_record_and_sets_the_general_voucher_totals_and_UpdateCtv_the_stock_voucher_ones()
        {
            // Totals seeded at 5 show that AddVAT's 40 replaces TTien_VAT1 rather than adding to
            // it.
            Db.Exec("INSERT INTO Ctk (Stt, TTien_VAT0, TTien_VAT1) VALUES ('01X', 5, 5)");
            Db.Exec("INSERT INTO Ctv (Stt) VALUES ('01Y')");

            ReadXls.AddVAT(new CtVAT { Ma_DvCs = "01", Stt = "01X", Ngay_Ct0 = "07/03/2020", Dien_Giai = "Thuế", Tk = "1331", Tk_Du = "331", No_Co = "N", Tien = 400, Tien3 = 40, Thue_GTGT = 10, UserName = "ADMIN" }, Db.Conn);
            ReadXls.UpdateCtv("01Y", 60, Db.Conn);

            var vat = Db.Row("SELECT * FROM CtVAT");
            Assert.Equal("01X", vat["Stt"]);
            // Dien_Giai is stored in TCVN3, and "07/03/2020" is read month first, as 3 July 2020.
            Assert.Equal("Thu\u00D5", vat["Dien_Giai"]);
            Assert.Equal(new System.DateTime(2020, 7, 3), vat["Ngay_Ct0"]);
            Assert.Equal(40.0, Db.Row("SELECT TTien_VAT1 FROM Ctk")["TTien_VAT1"]);
            var ctv = Db.Row("SELECT * FROM Ctv");
            // UpdateCtv sets both VAT totals of the stock voucher to the amount given, 60.
            Assert.Equal(60.0, ctv["TTien_VAT0"]);
            Assert.Equal(60.0, ctv["TTien_VAT1"]);
        }

        [Fact]
        public void UpdateSoCai_posts_a_voucher_again_in_place_of_its_old_rows()
        {
            Db.Exec("INSERT INTO Ctk (Stt, Ma_DvCs, Ma_Ct, So_Ct) VALUES ('01Z', '01', 'PC', 'PC9')");
            Db.Exec("INSERT INTO Ctk0 (Stt0, Stt, Stt_Nv, No_Co, Tk, Tien) VALUES ('a', '01Z', 1, 'N', '642', 300), ('b', '01Z', 2, 'C', '111', 300)");

            ReadXls.UpdateSoCai("01Z", Db.Conn);
            // The second call must replace the first call's rows, leaving two ledger rows, not
            // four; So_Ct comes from the Ctk header.
            ReadXls.UpdateSoCai("01Z", Db.Conn);

            var ledger = Db.Rows("SELECT * FROM SoCai ORDER BY ID");
            Assert.Equal(2, ledger.Count);
            Assert.Equal("642", ledger[0]["Tk"]);
            Assert.Equal("111", ledger[0]["Tk_Du"]);
            Assert.Equal(300.0, ledger[0]["Ps_No"]);
            Assert.Equal("PC9", ledger[1]["So_Ct"]);
            Assert.Equal(300.0, ledger[1]["Ps_Co"]);
        }
    }
}
