namespace Excel { public interface IExcelDataReader : System.IDisposable { } }
