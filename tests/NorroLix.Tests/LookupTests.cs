/*
 * Tests the look-ups of ReadXls, the serials drawn by CreateStt, FlatDate's text dates and
 * ConvertFont's TCVN3 mapping against the shared database. Each test empties the tables first,
 * then seeds the rows it reads. The asserts fix what each function returns for known keys and for
 * unknown, null or empty input.
 */
using System;
using Xunit;

namespace NorroLix.Tests
{
    /// <summary>The look-ups, the serials, the sheet dates and the TCVN3 conversion.</summary>
    public class LookupTests
    {
        public LookupTests()
        {
            // xUnit builds a new instance for each test, so every test starts from empty tables.
            Db.Clear();
        }

        [Fact]
        public void Item_accounts_are_read_by_kind_and_unknown_kinds_or_items_give_empty_text()
        {
            // The kind codes GV, VT, DT, CK and TL select Tk_Gv, Tk_Vt, Tk_Dt, Tk_Ck and Tk_HBTL
            // in that order; an unknown kind or item gives empty text.
            Db.Exec("INSERT INTO DmVt (Ma_Vt, Tk_Vt, Tk_Gv, Tk_Dt, Tk_Ck, Tk_HBTL) VALUES ('VT01', '156', '632', '511', '521', '531')");

            Assert.Equal("632", ReadXls.TkVt_Get("GV", "VT01", Db.Conn));
            Assert.Equal("156", ReadXls.TkVt_Get("VT", "VT01", Db.Conn));
            Assert.Equal("511", ReadXls.TkVt_Get("DT", "VT01", Db.Conn));
            Assert.Equal("521", ReadXls.TkVt_Get("CK", "VT01", Db.Conn));
            Assert.Equal("531", ReadXls.TkVt_Get("TL", "VT01", Db.Conn));
            Assert.Equal("", ReadXls.TkVt_Get("XX", "VT01", Db.Conn));
            Assert.Equal("", ReadXls.TkVt_Get("GV", "VT99", Db.Conn));
        }

        [Fact]
        public void Partner_name_and_tax_code_and_a_single_space_for_an_unknown_partner()
        {
            Db.Exec("INSERT INTO DmDt (Ma_Dt, Ten_Dt, Ms_Thue) VALUES ('KH01', 'Cty B', '0202')");

            // Ten_Dt_Get joins the name and the tax code with '|'; Gettype picks the name for "1"
            // and the tax code for "0".
            Assert.Equal("Cty B|0202", ReadXls.Ten_Dt_Get("KH01", Db.Conn));
            Assert.Equal("Cty B", ReadXls.Gettype("1", "KH01", Db.Conn));
            Assert.Equal("0202", ReadXls.Gettype("0", "KH01", Db.Conn));
            Assert.Equal(" ", ReadXls.Gettype("1", "KH99", Db.Conn));
            Assert.Equal(" ", ReadXls.Gettype("0", null, Db.Conn));
        }

        [Fact]
        public void Account_flags_are_read_and_an_unknown_account_reads_K()
        {
            // With no column list, the values fill DmTk in table order; the asserts show that
            // CheckTkDt, CheckTkKm and CheckTkGt read the first, second and third flags after the
            // account.
            Db.Exec("INSERT INTO DmTk VALUES ('131', 'C', 'K', 'C')");

            Assert.Equal("C", ReadXls.CheckTkDt("131", Db.Conn));
            Assert.Equal("K", ReadXls.CheckTkKm("131", Db.Conn));
            Assert.Equal("C", ReadXls.CheckTkGt("131", Db.Conn));
            Assert.Equal("K", ReadXls.CheckTkDt("999", Db.Conn));
            Assert.Equal("K", ReadXls.CheckTkGt(null, Db.Conn));
        }

        [Fact]
        public void Cong_Stt_draws_successive_serials_for_each_unit()
        {
            // The unit name comes from the clock's ticks, so each run normally draws from a new
            // unit. It has at most 9 characters.
            string unit = "U" + DateTime.Now.Ticks % 100000000;
            string first = CreateStt.Cong_Stt(unit, Db.Conn);
            string second = CreateStt.Cong_Stt(unit, Db.Conn);

            Assert.Equal(20, first.Length);
            Assert.StartsWith(unit, first);
            Assert.Equal(long.Parse(first.Substring(unit.Length)) + 1, long.Parse(second.Substring(unit.Length)));
            // A new unit starts at 1, zero-padded to a 20-character serial: a 9-character unit
            // plus "Z" is 10 characters, followed by "0000000001".
            Assert.Equal(unit + "Z" + "1".PadLeft(19 - unit.Length, '0'), CreateStt.Cong_Stt(unit + "Z", Db.Conn));
        }

        [Fact]
        public void ConvertToDate_keeps_the_day_only_and_gives_null_for_empty_text()
        {
            // With the invariant culture the text is read month first, so 07/03 is 3 July; the
            // 14:05 time is dropped.
            Assert.Equal(new DateTime(2020, 7, 3), FlatDate.ConvertToDate("07/03/2020 14:05"));
            Assert.Null(FlatDate.ConvertToDate(""));
            Assert.Null(FlatDate.ConvertToDate(null));
            Assert.Throws<FormatException>(() => FlatDate.ConvertToDate("not a date"));
        }

        [Fact]
        public void UtoTcvn_maps_each_Vietnamese_letter_to_one_code_and_keeps_the_rest()
        {
            // Each accented letter becomes a single character, while ASCII letters, digits and
            // spaces pass through unchanged.
            Assert.Equal("C\u00ABng ty B\u00B6o Th\u00BEng", ConvertFont.UtoTcvn("Công ty Bảo Thắng"));
            Assert.Equal("\u00A7\u00BEK L\u00A1 \u00A5", ConvertFont.UtoTcvn("ĐẮK LĂ Ơ"));
            Assert.Equal("\u00AE\u00FE\u00F9 ABC 123", ConvertFont.UtoTcvn("đỵự ABC 123"));
            Assert.Equal("", ConvertFont.UtoTcvn(null));
        }
    }
}
