/*
 * Integration tests that seed the email_unsubscribe table over ODBC and check the comma-separated
 * strings that Unsubscribe's GetCount, GetAll and GetInfo return. PutRows clears a service's rows
 * before inserting, so each test starts from known data. Each test uses its own service names, and
 * neighbouring services are seeded to show that results stay scoped to one service.
 */
using System;
using System.Data.Odbc;
using System.Linq;
using Xunit;

namespace UnsubscribeInfoLib.Tests
{
    // Runs against the database that UNSUBSCRIBE_DB points at (db/setup.sh makes it).
    public class DatabaseTests
    {
        // Replaces the rows of one service with the given (user_email, fldDateTime) pairs.
        static void PutRows(string service, params string[][] rows)
        {
            using (OdbcConnection conn = new OdbcConnection(Environment.GetEnvironmentVariable("UNSUBSCRIBE_DB")))
            {
                conn.Open();
                // Deleting first makes the seeding repeatable, and with no rows given it leaves
                // the service empty.
                OdbcCommand del = new OdbcCommand("DELETE FROM dbo.email_unsubscribe WHERE service_name = ?", conn);
                del.Parameters.AddWithValue("service", service);
                del.ExecuteNonQuery();
                foreach (string[] row in rows)
                {
                    OdbcCommand ins = new OdbcCommand("INSERT INTO dbo.email_unsubscribe (service_name, user_email, fldDateTime) VALUES (?, ?, ?)", conn);
                    ins.Parameters.AddWithValue("service", service);
                    ins.Parameters.AddWithValue("email", row[0]);
                    // The string is parsed so that fldDateTime holds a date rather than text; the
                    // GetInfo test expects rows ordered by this column.
                    ins.Parameters.AddWithValue("date", DateTime.Parse(row[1]));
                    ins.ExecuteNonQuery();
                }
            }
        }

        [Fact]
        public void GetCountCountsOnlyTheGivenService()
        {
            PutRows("test_count", new[] { "a@example.com", "2026-01-01" }, new[] { "b@example.com", "2026-01-02" });
            // The other service's row must not be counted, so the expected count stays 2.
            PutRows("test_count_other", new[] { "c@example.com", "2026-01-01" });

            Assert.Equal("OK,2", new Unsubscribe().GetCount("test_count"));
        }

        [Fact]
        public void GetCountEscapesASingleQuoteInTheServiceName()
        {
            PutRows("test_o'quote", new[] { "a@example.com", "2026-01-01" }, new[] { "b@example.com", "2026-01-02" });

            Assert.Equal("OK,2", new Unsubscribe().GetCount("test_o'quote"));
        }

        [Fact]
        public void GetAllListsTheServiceAddresses()
        {
            PutRows("test_all", new[] { "a@example.com", "2026-01-01" }, new[] { "b@example.com", "2026-01-02" }, new[] { "c@example.com", "2026-01-03" });
            PutRows("test_all_empty");

            string[] parts = new Unsubscribe().GetAll("test_all").Split(',');
            Assert.Equal("OK", parts[0]);
            // The addresses are sorted before comparing, so the order GetAll returns them in is
            // not asserted.
            Assert.Equal(new[] { "a@example.com", "b@example.com", "c@example.com" }, parts.Skip(1).OrderBy(s => s));
            // A service with no rows gives just OK, with no trailing comma.
            Assert.Equal("OK", new Unsubscribe().GetAll("test_all_empty"));
        }

        [Theory]
        [InlineData("2", "3", "OK,b@example.com,c@example.com")]
        [InlineData("x", "", "OK,b@example.com,c@example.com,d@example.com")] // falls back to rows 2 to 4
        [InlineData("3", "2", "OK")]
        public void GetInfoGivesTheRowRangeInDateOrder(string start, string end, string expected)
        {
            // The rows go in out of date order; sorted by date they are a, b, c, d, e, so start 2
            // and end 3 give b and c, and start 3 after end 2 gives no addresses.
            PutRows("test_info",
                new[] { "d@example.com", "2026-01-04" },
                new[] { "b@example.com", "2026-01-02" },
                new[] { "e@example.com", "2026-01-05" },
                new[] { "a@example.com", "2026-01-01" },
                new[] { "c@example.com", "2026-01-03" });

            Assert.Equal(expected, new Unsubscribe().GetInfo("test_info", start, end));
        }
    }
}
