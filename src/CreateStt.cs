/*
 * Gets a new Stt string for a given Ma_DvCs by running the Cong_So_Tt stored procedure and
 * returning its @p_Stt output parameter.
 */
using System;
using System.Data;
using System.Data.SqlClient;
namespace NorroLix
{
    public class CreateStt
    {
        public static string Cong_Stt(string Ma_DvCs, string Connect)
        {
            using SqlConnection SqlCon = new SqlConnection(Connect);

            SqlCommand cmd = new SqlCommand("Cong_So_Tt", SqlCon);

            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@p_Ma_DvCs", SqlDbType.Char, 10).Value = Ma_DvCs;
            cmd.Parameters.Add("@p_Stt", SqlDbType.VarChar, 20).Direction = ParameterDirection.Output;

            SqlCon.Open();
            cmd.ExecuteNonQuery();
            SqlCon.Close();

            // ExecuteNonQuery fills the output value, so reading it after Close still works; a
            // DBNull result becomes an empty string.
            return cmd.Parameters["@p_Stt"].Value.ToString();
        }
    }
}
