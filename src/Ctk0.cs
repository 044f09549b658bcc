/*
 * A plain property bag with no attributes or logic: Stt, Stt0 and No_Co as text, an Int32 Stt_Nv,
 * and Tien_Nt and Tien as doubles.
 */
using System;

namespace NorroLix
{
    public class Ctk0
    {
        public String Stt { get; set; }
        public String Stt0 { get; set; }
        public String No_Co { get; set; }
        public Int32 Stt_Nv { get; set; }
        public String Dien_Giai { get; set; }
        public String Tk { get; set; }
        public Double Tien_Nt { get; set; }
        public Double Tien { get; set; }
        public String Ma_Dt { get; set; }
        public String Ma_Km { get; set; }
        public String Ma_Sp { get; set; }
    }
}
