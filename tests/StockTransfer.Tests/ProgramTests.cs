/*
 * These tests run the built StockTransfer program end to end against the stub DI API and check
 * what it prints. Each test copies the shipped config, applies its key and value changes, starts
 * the program with dotnet and reads its standard output. Success cases check the transfer line the
 * stub prints, including batch and bin rows. Failure cases check for an error message and the
 * absence of the success line.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace StockTransfer.Tests
{
    public class ProgramTests
    {
        // Writes the shipped App.config, with the given changes, beside the built program, runs it as its
        // users do and returns what it printed. The program ends in Console.ReadKey, which throws on
        // redirected input: its exit code is not read.
        static string Run(params string[] changes)
        {
            var folder = AppContext.BaseDirectory;
            var config = XDocument.Load(Path.Combine(folder, "Shipped.config"));
            // Changes come as key and value pairs, so i steps by two. Single throws if a key is
            // missing or repeated in the shipped config, which fails the test instead of running
            // with an unchanged setting.
            for (var i = 0; i < changes.Length; i += 2)
                config.Descendants("add").Single(a => (string)a.Attribute("key") == changes[i]).SetAttributeValue("value", changes[i + 1]);
            // .NET reads a program's settings from the file named after its assembly plus .config,
            // so this name makes the program see the edited copy.
            config.Save(Path.Combine(folder, "StockTransfer.dll.config"));
            var start = new ProcessStartInfo("dotnet", "StockTransfer.dll")
            {
                WorkingDirectory = folder,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (var process = Process.Start(start))
            {
                // Reading all of the output before WaitForExit keeps the child from stalling on a
                // full output pipe.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void TransfersBatchFromBinToBin()
        {
            var output = Run("BatchNumber", "B1", "FromBinAbsEntry", "5", "ToBinAbsEntry", "6");

            Assert.Contains(" Connection to company successful.", output);
            Assert.Contains("   Stock transfer: A00001 x 1 from 01 to 02, batch B1 x 1, batFromWarehouse bin 5 x 1 batch base line 0,"
                + " batToWarehouse bin 6 x 1 batch base line 0" + Environment.NewLine, output);
            Assert.Contains("   Successfully done in ", output);
        }

        [Fact]
        public void IgnoresFromBinZeroAndTransfersToBinWithoutBatch()
        {
            // A from-bin of 0 leaves only the to-bin row. With no BatchNumber, the line has
            // neither batch text nor a base line.
            var output = Run("FromBinAbsEntry", "0", "ToBinAbsEntry", "6");

            Assert.Contains("   Stock transfer: A00001 x 1 from 01 to 02, batToWarehouse bin 6 x 1" + Environment.NewLine, output);
            Assert.Contains("   Successfully done in ", output);
        }

        [Theory]
        [InlineData("ServerType", "Oracle", "   Error: Invalid ServerType 'Oracle' in app.config")]
        [InlineData("ServerName", "", "   Error:  Connection to company failed: ")]
        [InlineData("ItemCode", "", "   Error: ItemCode must be set in app.config")]
        [InlineData("FromWarehouseCode", "", "   Error: FromWarehouseCode must be set in app.config")]
        [InlineData("ToWarehouseCode", "", "   Error: ToWarehouseCode must be set in app.config")]
        [InlineData("Quantity", "two", "   Error: Invalid Quantity 'two' in app.config")]
        [InlineData("Quantity", "0", "   Failed (")]
        public void ReportsWhatStopsTheTransfer(string key, string value, string message)
        {
            var output = Run(key, value);

            Assert.Contains(message, output);
            Assert.DoesNotContain("Successfully done", output);
        }
    }
}
