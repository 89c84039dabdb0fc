/*
 * Reads connection settings and the details of one transfer line from app.config, connects to a
 * company database through SAPbobsCOM, and posts a single stock transfer that moves a quantity of
 * one item between two warehouses, optionally with a batch and source or target bins. Main calls
 * ConnectToCompany, then CheckParameters, then CreateStockTransfer. CheckParameters must come
 * before CreateStockTransfer because it fills the shared static Qty that every quantity field
 * uses. Connection and validation failures are thrown and printed by Main, while a rejected Add is
 * only reported from the company's last error description.
 */
using System;
using System.Configuration;
using SAPbobsCOM;
using System.Diagnostics;

namespace StockTransfer
{
    public class Program
    {
        /// <summary>
        /// Each setting is read once, when the type initializes, and a missing key yields null.
        /// ServerType, ItemCode, the two warehouse codes and Quantity are checked before use, while
        /// BatchNumber and both bin entries are optional and are skipped when null or empty.
        /// </summary>
        static string ServerType = ConfigurationManager.AppSettings["ServerType"];
        static string ServerName = ConfigurationManager.AppSettings["ServerName"];
        static string DatabaseName = ConfigurationManager.AppSettings["DatabaseName"];
        static string DatabaseUserName = ConfigurationManager.AppSettings["DatabaseUserName"];
        static string DatabasePassword = ConfigurationManager.AppSettings["DatabasePassword"];
        static string SapUserName = ConfigurationManager.AppSettings["SapUserName"];
        static string SapPassword = ConfigurationManager.AppSettings["SapPassword"];
        static string ItemCode = ConfigurationManager.AppSettings["ItemCode"];
        static string BatchNumber = ConfigurationManager.AppSettings["BatchNumber"];
        static string Quantity = ConfigurationManager.AppSettings["Quantity"];
        static string FromWarehouseCode = ConfigurationManager.AppSettings["FromWarehouseCode"];
        static string FromBinAbsEntry = ConfigurationManager.AppSettings["FromBinAbsEntry"];
        static string ToWarehouseCode = ConfigurationManager.AppSettings["ToWarehouseCode"];
        static string ToBinAbsEntry = ConfigurationManager.AppSettings["ToBinAbsEntry"];
        /// <summary>
        /// CheckParameters parses this from Quantity, and it stays 0 until then, so
        /// CreateStockTransfer must run after that check.
        /// </summary>
        static double Qty;

        static void Main(string[] args)
        {
            try
            {
                Console.WriteLine(" Connecting to company...");
                var company = ConnectToCompany();
                Console.WriteLine();
                Console.WriteLine("   Creating Stock Transfer... ");
                // Validation runs only after a successful connection, so a missing ItemCode or a
                // bad Quantity is reported after logging in.
                CheckParameters();
                CreateStockTransfer(company);
                Console.WriteLine();
            }
            catch (Exception ex)
            {
                Console.WriteLine("   Error: " + ex.Message);
            }
            // Keeps the console open until a key is pressed, whether the run succeeded or failed.
            Console.ReadKey();
            Console.WriteLine();
            Console.Write(" Exiting... ");
        }

        static void CreateStockTransfer(Company company)
        {
            // Only the first document line is filled in; Lines starts on that line, so Lines.Add
            // is never called.
            SAPbobsCOM.StockTransfer oStockTransfer = (SAPbobsCOM.StockTransfer)company.GetBusinessObject(BoObjectTypes.oStockTransfer);

            oStockTransfer.FromWarehouse = FromWarehouseCode;
            oStockTransfer.ToWarehouse = ToWarehouseCode;

            oStockTransfer.Lines.ItemCode = ItemCode;
            oStockTransfer.Lines.FromWarehouseCode = FromWarehouseCode;
            oStockTransfer.Lines.WarehouseCode = ToWarehouseCode;

            // Batch
            if (!string.IsNullOrEmpty(BatchNumber))
            {
                // The batch row takes the same Qty as the line, so Quantity "5" puts 5 on both.
                oStockTransfer.Lines.BatchNumbers.BatchNumber = BatchNumber;
                oStockTransfer.Lines.BatchNumbers.Quantity = Qty;
            }

            bool bFromBin = false;
            // FromBin
            if (!string.IsNullOrEmpty(FromBinAbsEntry))
            {
                int nFromBinAbsEntry;
                // A value that does not parse or is not positive, such as "abc" or "0", silently
                // leaves the source bin out instead of failing.
                if (int.TryParse(FromBinAbsEntry, out nFromBinAbsEntry) && nFromBinAbsEntry > 0)
                {
                    oStockTransfer.Lines.BinAllocations.BinActionType = BinActionTypeEnum.batFromWarehouse;
                    oStockTransfer.Lines.BinAllocations.BinAbsEntry = nFromBinAbsEntry;
                    oStockTransfer.Lines.BinAllocations.Quantity = Qty;
                    if (!string.IsNullOrEmpty(BatchNumber))
                        oStockTransfer.Lines.BinAllocations.SerialAndBatchNumbersBaseLine = 0;
                    bFromBin = true;
                }
            }

            // ToBin
            if (!string.IsNullOrEmpty(ToBinAbsEntry))
            {
                int nToBinAbsEntry;
                if (int.TryParse(ToBinAbsEntry, out nToBinAbsEntry) && nToBinAbsEntry > 0)
                {
                    // If the source bin already filled the current allocation row, a new row is
                    // added so the target bin does not overwrite it. Without a source bin, the
                    // target uses the first row.
                    if (bFromBin)
                        oStockTransfer.Lines.BinAllocations.Add();

                    oStockTransfer.Lines.BinAllocations.BinActionType = BinActionTypeEnum.batToWarehouse;
                    oStockTransfer.Lines.BinAllocations.BinAbsEntry = nToBinAbsEntry;
                    oStockTransfer.Lines.BinAllocations.Quantity = Qty;
                    if (!string.IsNullOrEmpty(BatchNumber))
                        oStockTransfer.Lines.BinAllocations.SerialAndBatchNumbersBaseLine = 0;
                }
            }

            // The line quantity matches the batch and bin quantities, which all come from the same
            // Qty.
            oStockTransfer.Lines.Quantity = Qty;

            // The timing covers only the Add call, not the building of the object above.
            var stopWatch = Stopwatch.StartNew();
            var result = oStockTransfer.Add();
            stopWatch.Stop();

            // A nonzero result means the document was rejected. The reason is printed rather than
            // thrown, so Main finishes as if the call had succeeded.
            if (result != 0)
            {
                Console.WriteLine(string.Format("   Failed (" + company.GetLastErrorDescription() + ")"));
            }
            else
            {
                Console.WriteLine("   Successfully done in " + stopWatch.ElapsedMilliseconds + " ms");
            }
        }

        static void CheckParameters()
        {
            if (string.IsNullOrEmpty(ItemCode))
            {
                throw new Exception("ItemCode must be set in app.config");
            }

            if (string.IsNullOrEmpty(FromWarehouseCode))
            {
                throw new Exception("FromWarehouseCode must be set in app.config");
            }

            if (string.IsNullOrEmpty(ToWarehouseCode))
            {
                throw new Exception("ToWarehouseCode must be set in app.config");
            }

            // Without an explicit culture, TryParse uses the machine's current culture, so whether
            // "1.5" or "1,5" parses depends on regional settings.
            if (!double.TryParse(Quantity, out Qty))
            {
                throw new Exception("Invalid Quantity '" + Quantity + "' in app.config");
            }
        }

        static Company ConnectToCompany()
        {
            var company = new Company();
            company.Server = ServerName;
            company.CompanyDB = DatabaseName;
            company.UserName = SapUserName;
            company.Password = SapPassword;
            // With trusted login off, the user names and passwords set here and below are what
            // Connect uses.
            company.UseTrusted = false;
            // ServerType must match one of these labels exactly and case-sensitively. Any other
            // value, including null, throws before Connect is attempted.
            switch (ServerType)
            {
                case "HANA":
                    company.DbServerType = BoDataServerTypes.dst_HANADB;
                    break;
                case "SQL2008":
                    company.DbServerType = BoDataServerTypes.dst_MSSQL2008;
                    break;
                case "SQL2012":
                    company.DbServerType = BoDataServerTypes.dst_MSSQL2012;
                    break;
                case "SQL2014":
                    company.DbServerType = BoDataServerTypes.dst_MSSQL2014;
                    break;
                case "SQL2016":
                    company.DbServerType = BoDataServerTypes.dst_MSSQL2016;
                    break;
                default:
                    throw new Exception("Invalid ServerType '" + ServerType + "' in app.config");
            }
            company.DbUserName = DatabaseUserName;
            company.DbPassword = DatabasePassword;
            // Connect returns 0 on success. Otherwise GetLastError supplies the code and message
            // for the exception that Main prints.
            var ret = company.Connect();

            if (ret != 0)
            {
                int errorCode;
                string errorMessage;
                company.GetLastError(out errorCode, out errorMessage);

                throw new Exception(" Connection to company failed: " + errorCode + " " + errorMessage);
            }
            Console.WriteLine(" Connection to company successful.");
            return company;
        }
    }
}
