using System;
using NorroLix;

namespace Import
{
    /// <summary>
    /// Runs one import of the library on a workbook and prints what it returned ("0" done, "-1" not
    /// an Excel file): Import job file [Ma_DvCs] [UserName] [Ngay]. The connection string comes from
    /// the setting NORROLIX_CONN; by default it points at the SQL Server stand-in that stubs/start runs.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            string connecString = Environment.GetEnvironmentVariable("NORROLIX_CONN")
                ?? "Data Source=127.0.0.1,1433;Initial Catalog=norrolix;User ID=sa;Password=stand-in";
            string job = args.Length > 0 ? args[0] : "";
            string file = args.Length > 1 ? args[1] : "";
            string Ma_DvCs = args.Length > 2 ? args[2] : "01";
            string UserName = args.Length > 3 ? args[3] : "ADMIN";
            string Ngay = args.Length > 4 ? args[4] : DateTime.Today.ToString();
            switch (job)
            {
                case "CtV": Console.WriteLine(ReadXls.CtV(Ma_DvCs, UserName, file, connecString)); break;
                case "Ctk": Console.WriteLine(ReadXls.Ctk(Ma_DvCs, UserName, file, connecString)); break;
                case "Cdk": Console.WriteLine(ReadXls.Cdk(Ma_DvCs, file, connecString)); break;
                case "cdNtxt": Console.WriteLine(ReadXls.cdNtxt(Ma_DvCs, UserName, Ngay, file, connecString)); break;
                case "DmDt": Console.WriteLine(ReadXls.DmDt(file, connecString)); break;
                case "DmVt": Console.WriteLine(ReadXls.DmVt(file, connecString)); break;
                default: Console.WriteLine("Import <CtV|Ctk|Cdk|cdNtxt|DmDt|DmVt> <file> [Ma_DvCs] [UserName] [Ngay]"); break;
            }
        }
    }
}
