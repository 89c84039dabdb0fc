// Stand-in for SAP's DI API (SAPbobsCOM), the Windows COM library in front of an SAP Business One server.
// It holds only the members StockTransfer's Program uses. It connects to no server: Connect() checks that
// the company is named, and StockTransfer.Add() checks the transfer and prints it instead of posting it.
using System;
using System.Collections.Generic;

namespace SAPbobsCOM
{
    public enum BoObjectTypes
    {
        oStockTransfer
    }

    public enum BoDataServerTypes
    {
        dst_MSSQL2008,
        dst_MSSQL2012,
        dst_MSSQL2014,
        dst_MSSQL2016,
        dst_HANADB
    }

    public enum BinActionTypeEnum
    {
        batToWarehouse,
        batFromWarehouse
    }

    public class Company
    {
        int lastErrorCode;
        string lastErrorDescription = "";

        public string Server { get; set; }
        public string CompanyDB { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool UseTrusted { get; set; }
        public BoDataServerTypes DbServerType { get; set; }
        public string DbUserName { get; set; }
        public string DbPassword { get; set; }

        public int Connect()
        {
            if (string.IsNullOrEmpty(Server))
                return SetError(-1, "Server is not set");
            if (string.IsNullOrEmpty(CompanyDB))
                return SetError(-1, "CompanyDB is not set");
            if (string.IsNullOrEmpty(UserName))
                return SetError(-1, "UserName is not set");
            return SetError(0, "");
        }

        public void GetLastError(out int errorCode, out string errorMessage)
        {
            errorCode = lastErrorCode;
            errorMessage = lastErrorDescription;
        }

        public string GetLastErrorDescription()
        {
            return lastErrorDescription;
        }

        /// <summary>
        /// GetBusinessObject ignores the requested type and always returns a StockTransfer, whereas
        /// the DI API creates an object of the type asked for.
        /// </summary>
        public object GetBusinessObject(BoObjectTypes objectType)
        {
            return new StockTransfer(this);
        }

        internal int SetError(int errorCode, string errorDescription)
        {
            lastErrorCode = errorCode;
            lastErrorDescription = errorDescription;
            return errorCode;
        }
    }

    public class StockTransfer
    {
        readonly Company company;

        internal StockTransfer(Company company)
        {
            this.company = company;
        }

        public string FromWarehouse { get; set; }
        public string ToWarehouse { get; set; }
        public StockTransferLines Lines { get; } = new StockTransferLines();

        public int Add()
        {
            // The only check here is a quantity above zero; the item, warehouses, batch and bins
            // are not validated against any company data, as the DI API does before it accepts a
            // transfer.
            if (Lines.Quantity <= 0)
                return company.SetError(-5002, "Quantity " + Lines.Quantity + " of item " + Lines.ItemCode + " must be above zero");

            var text = "   Stock transfer: " + Lines.ItemCode + " x " + Lines.Quantity + " from " + FromWarehouse + " to " + ToWarehouse;
            if (!string.IsNullOrEmpty(Lines.BatchNumbers.BatchNumber))
                text += ", batch " + Lines.BatchNumbers.BatchNumber + " x " + Lines.BatchNumbers.Quantity;
            foreach (var row in Lines.BinAllocations.Rows())
                text += ", " + row;
            Console.WriteLine(text);
            return company.SetError(0, "");
        }
    }

    public class StockTransferLines
    {
        public string ItemCode { get; set; }
        public string FromWarehouseCode { get; set; }
        public string WarehouseCode { get; set; }
        public double Quantity { get; set; }
        public BatchNumbers BatchNumbers { get; } = new BatchNumbers();
        public BinAllocations BinAllocations { get; } = new BinAllocations();
    }

    public class BatchNumbers
    {
        public string BatchNumber { get; set; }
        public double Quantity { get; set; }
    }

    public class BinAllocations
    {
        readonly List<string> addedRows = new List<string>();

        public BinActionTypeEnum BinActionType { get; set; }
        public int BinAbsEntry { get; set; }
        public double Quantity { get; set; }
        public int? SerialAndBatchNumbersBaseLine { get; set; }

        // Keeps the current row and starts a new, empty one
        public void Add()
        {
            addedRows.Add(ToString());
            BinActionType = default;
            BinAbsEntry = 0;
            Quantity = 0;
            SerialAndBatchNumbersBaseLine = null;
        }

        internal List<string> Rows()
        {
            var rows = new List<string>(addedRows);
            if (BinAbsEntry != 0)
                rows.Add(ToString());
            return rows;
        }

        public override string ToString()
        {
            var text = BinActionType + " bin " + BinAbsEntry + " x " + Quantity;
            if (SerialAndBatchNumbersBaseLine.HasValue)
                text += " batch base line " + SerialAndBatchNumbersBaseLine;
            return text;
        }
    }
}
