/*
 * Checks JsonObject output for every value kind under a culture whose decimal separator is a
 * comma.
 */
using System;
using System.Globalization;
using System.Threading;
using Xunit;

namespace Common.Tests
{
    public class JsonObjectTests
    {
        [Fact]
        public void WritesEveryNodeTypeInOrderOfFirstAssignment()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Under fr-FR, 1.5 would read 1,5 if the number were formatted with the thread
            // culture; the finally block restores the culture for other tests.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                JsonObject json = new JsonObject(delegate (JsonObject o)
                {
                    o["n"] = 0;
                    o["s"] = "a\"b\\c\n中";
                    o["b"] = false;
                    o["z"] = DBNull.Value;
                    o["o"] = new JsonObject(delegate (JsonObject p) { p["x"] = null; });
                    o["a"] = new object[] { 1, "x", new int[0] };
                    // Reassigning n keeps it in first position while its value becomes 1.5.
                    o["n"] = 1.5;
                });
                Assert.Equal("{\"n\":1.5,\"s\":\"a\\\"b\\\\c\\u000a中\",\"b\":false,\"z\":null,\"o\":{\"x\":null},\"a\":[1,\"x\",[]]}", json.ToString());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
