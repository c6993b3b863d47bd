// Stand-in for the Crystal Reports runtime: a report file here is plain text, one parameter field
// name a line, and a line "Subreport <name>" for each subreport. No layout, formulas, export or
// printing; the viewer lists the parameter values and the rows handed to SetDataSource.
using System.Collections.Generic;
using System.Data;
using System.IO;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class ReportDocument
    {
        private const string SubreportLine = "Subreport ";
        private readonly PrintOptions printOptions = new PrintOptions();
        private readonly List<ReportDocument> subreports = new List<ReportDocument>();
        internal readonly ParameterFields ParameterFields = new ParameterFields();
        internal string Name;
        internal DataTable DataSource;

        public PrintOptions PrintOptions
        {
            get { return printOptions; }
        }

        public List<ReportDocument> Subreports
        {
            get { return subreports; }
        }

        /// <summary>
        /// Reads the report file; throws when it is missing.
        /// </summary>
        public void Load(string filename)
        {
            foreach (string line in File.ReadAllLines(filename))
            {
                if (line.StartsWith(SubreportLine))
                {
                    subreports.Add(new ReportDocument { Name = line.Substring(SubreportLine.Length) });
                }
                else if (line.Trim().Length > 0)
                {
                    ParameterFields.Add(new ParameterField(line.Trim()));
                }
            }
        }

        public void SetDataSource(DataTable dataTable)
        {
            DataSource = dataTable;
        }

        /// <summary>
        /// The stand-in reads no database itself: its rows come through SetDataSource.
        /// </summary>
        public void SetDatabaseLogon(string user, string password, string server, string database)
        {
        }
    }

    public class PrintOptions
    {
        public string PrinterName { get; set; }
        public PaperSize PaperSize { get; set; }
    }
}
