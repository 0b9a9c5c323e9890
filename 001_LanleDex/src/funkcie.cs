/*
 * Runs SQL text against MySQL and turns the results into plain values, and parses compact date
 * strings. Every query goes through spustiQuery, which opens its own connection from
 * Service1.connStr, retries failures and returns the first result table. NextID, DBCas and
 * ZistiPremennu each build one statement, pass it to spustiQuery and pick one cell from the table.
 * StringToDateTime needs no database.
 */
using System;
using MySql.Data.MySqlClient;
using System.Data;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace LanleDex
{
    public class funkcie
    {
        public string NextID(string tabulka)
        {
            // Reads the Auto_increment column of the status row. If no table matches, Rows[0]
            // throws because the table has no rows.
            return spustiQuery("SHOW TABLE STATUS LIKE '" + MySqlHelper.EscapeString(tabulka) + "'").Rows[0]["Auto_increment"].ToString();
        }

        /// <summary>
        /// SELECT NOW() FROM licencia returns one row per licencia row. An empty table or a failed
        /// query falls back to 2000-01-01 01:01:01.
        /// </summary>
        public DateTime DBCas()
        {
            DateTime pom;
            try
            {
                string query = "SELECT NOW() FROM licencia";

                DataTable dt = spustiQuery(query);
                pom = (DateTime)(dt.Rows[0][0]);
            }
            catch
            {
                pom = new DateTime(2000, 1, 1, 1, 1, 1);

            }


            return pom;
        }
        /// <summary>
        /// Retries of the query that fails now, one count for each thread; a query that succeeds or
        /// uses up its retries sets it back to 0, so every query is retried up to 15 times.
        /// </summary>
        [ThreadStatic]
        static int Attempts;
        /// <summary>
        /// Each call opens a new connection. An error from Open happens before the try, so it
        /// reaches the caller with no retry.
        /// </summary>
        public DataTable spustiQuery(string query)
        {


            // Define a connection object.

            DataTable dt = new DataTable();
            DataSet dataset = new DataSet();

            MySqlConnection conn2 = new MySqlConnection();
            conn2.ConnectionString = Service1.connStr;
            conn2.Open();
            MySqlDataAdapter adapter2 = new MySqlDataAdapter(query, conn2);
           
            try
            {
                adapter2.Fill(dataset);
                // Clearing the count after a success lets the next query on this thread start with
                // all 15 retries.
                Attempts = 0;
            }
            catch
            {
                if (Attempts < 15)
                {
                    System.Threading.Thread.Sleep(10);
                    Attempts += 1;
                    // The connection is closed before recursing, because the recursive call opens
                    // its own.
                    conn2.Close();
                    dt = spustiQuery(query);
                    return dt;
                }
                // The retries are used up: the error goes to the caller rather than an empty result.
                Attempts = 0;
                conn2.Close();
                throw;
            }
            try
            {
                // A statement that returns no rows, such as an UPDATE, fills no table, so callers
                // get null and must check for it.
                if (dataset.Tables.Count > 0)
                {
                    dt = dataset.Tables[0];
                }
                else
                {
                    dt = null;
                }

            }
            catch
            {
                // This retry does not sleep. Once the retries are used up, it falls through and
                // returns dt.
                if (Attempts < 15)
                {

                    Attempts += 1;
                    conn2.Close();
                    dt = spustiQuery(query);
                    return dt;

                }
            }

            conn2.Close();
			
			return dt;

			
            

        }




        public string ZistiPremennu(string nazov)
        {
            // Gives the hodnota column of the first row whose nazov matches, or "" when there is
            // no row or no table.
            DataTable dt = spustiQuery("SELECT * FROM premenne WHERE nazov='" + MySqlHelper.EscapeString(nazov) + "' LIMIT 1");
            if (dt != null)
            {
                if (dt.Rows.Count == 1)
                {
                    return dt.Rows[0]["hodnota"].ToString();
                }
                else
                {
                    return "";
                }
            }
            else
            {
                return "";
            }
                

            
        }

        public DateTime StringToDateTime(string input)
        {

            // Expects yyyyMMddHHmmss digits and pads input shorter than 16 characters with "1".
            // For example, "2015010112" becomes "2015010112111111", which gives 12:11:11.
            // Non-digit text makes Int32.Parse throw past this method.
            for (int i = input.Length; i < 16; i++)
            {
                input = input + "1";
            }


            int rok, mesiac, den, hodina, minuta, sekunda;
            DateTime vysledok;

            rok = Int32.Parse(input.Substring(0, 4));
            mesiac = Int32.Parse(input.Substring(4, 2));
            den = Int32.Parse(input.Substring(6, 2));
            hodina = Int32.Parse(input.Substring(8, 2));
            minuta = Int32.Parse(input.Substring(10, 2));
            sekunda = Int32.Parse(input.Substring(12, 2));

            // Bridetor 24 stands for end of day, so "20150101240000" gives 2015-01-01 23:59:59.
            if (hodina == 24)
            {
                hodina = 23;
                minuta = 59;
                sekunda = 59;

            }

            try
            {
                vysledok = new DateTime(rok, mesiac, den, hodina, minuta, sekunda);
            }
            catch
            {

                // Digits that form no real date, such as February 30, return DateTime.MinValue.
                vysledok = new DateTime(1, 1, 1, 0, 0, 0);

            }

            return vysledok;



        }


      

    }
}
