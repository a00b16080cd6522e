/*
 * Builds a pachinko bonus config from a binary Excel workbook. The Machine sheet fills the shared
 * base settings, and the Buckets sheet becomes a list of named buckets. Each bucket holds one
 * resource win, whose name and count come straight from its row. Sheets may come in any order, and
 * sheets with other names are ignored. If no Buckets sheet exists, Buckets returns null.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using Excel;

namespace Engine
{
    public class PachinkoConfig : BonusBaseConfig
    {
        List<PachinkoBucket> buckets;

        static readonly Dictionary<string, int> bucketsColumns = new Dictionary<string, int>()
        {
            {"BucketName", 0}, 
            {"ResourceName", 1}, 
            {"Count", 2}
        };

        /// <summary>
        /// A second Buckets sheet would replace the list built from the first, since
        /// PopulateBuckets creates a new list each time.
        /// </summary>
        public PachinkoConfig(Stream fileStream)
        {
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                do
                {
                    switch (excelReader.Name)
                    {
                    case "Machine":
                        this.PopulateMachineConfig(excelReader);
                        break;
                    case "Buckets":
                        this.PopulateBuckets(excelReader);
                        break;
                    }
                }
                while (excelReader.NextResult());
            }
        }

        /// <summary>
        /// Returns the stored list itself, so changes made by callers show up here.
        /// </summary>
        public List<PachinkoBucket> Buckets
        {
            get
            {
                return buckets;
            }
        }

        public int BallCount { get; set; }

        void PopulateBuckets(IExcelDataReader excelReader)
        {
            this.buckets = new List<PachinkoBucket>();
            // Read the header row
            excelReader.Read();

            // Every row after the header becomes a bucket, in sheet order. Columns 0, 1 and 2 give
            // the bucket name, resource name and count, and no row is filtered.
            while (excelReader.Read())
            {
                // The count is stored unchanged as a double in UnscaledWin.
                PachinkoBucket bucket = new PachinkoBucket
                {
                    BucketName = excelReader.GetString(bucketsColumns["BucketName"]),
                    UnscaledWin = new Resource
                    {
                        Name = excelReader.GetString(bucketsColumns["ResourceName"]),
                        Count = excelReader.GetDouble(bucketsColumns["Count"]),
                    },
                };

                buckets.Add(bucket);
            }
        }
    }

    /// <summary>
    /// Class for defining details of a pachinko bucket image.
    /// </summary>
    public class PachinkoBucket
    {
        /// <summary>
        /// Win captured by this bucket.
        /// </summary>
        public Resource UnscaledWin;
        /// <summary>
        /// Name of the bucket.
        /// </summary>
        public string BucketName;
    }
}
