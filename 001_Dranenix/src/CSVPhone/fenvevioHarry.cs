/*
 * Keeps a table of string cells in memory, stored column by column, and fills it from a
 * tab-separated text file. Columns are found by name without regard to case, and numbered from 1,
 * with slot 0 reserved. Rows are numbered from 1, and row 0 stands for the header. AddCol and
 * SetColDefaultValue call each other to create a column and set its default. AddRow appends one
 * default cell to every column. ReadTSF calls Zap, builds the columns from the header line, then
 * adds one row per following line and fills it through SetValue.
 */
using System.Collections.Generic;

namespace CSVPhone
{
    internal class fenvevioHarry
    {
        private const long MaxCol = 1000;
        /// <summary>
        /// Columns occupy indexes 1 to nbCol. The row count is read from ValuesL[0], not from
        /// nbRow.
        /// </summary>
        private long nbCol;
        private long nbRow;

        /// <summary>
        /// Slot 0 is reserved and AddCol stops at MaxCol - 1, so the top usable index is 999.
        /// </summary>
        private string[] ColPrintTitle = new string[MaxCol];
        private long[] ColPrintOrder = new long[MaxCol];
        private string[] ColFieldName = new string[MaxCol];
        private bool[] ColisReadOnly = new bool[MaxCol];
        private string[] ColUnit = new string[MaxCol];
        private string[] ColFormat = new string[MaxCol];
        private string[] ColDefaultValue = new string[MaxCol];

        private string[][] Values = new string[MaxCol][];
        /// <summary>
        /// Holds one list per column, with one entry per row. AddRow also grows slot 0, so
        /// ValuesL[0].Count is the row count.
        /// </summary>
        private List<string>[] ValuesL = new List<string>[MaxCol];


        public fenvevioHarry()
        {
            Zap();
        }
        /// <summary>
        /// Lists of earlier columns stay in the arrays, but they are ignored: GetColIndex searches
        /// only up to nbCol, and AddCol builds a new list when it reuses a slot.
        /// </summary>
        public void Zap()
        {
            nbCol = 0;
            nbRow = 0;
            ValuesL[0] = new List<string>();
            ColFieldName[0] = "";
            ColDefaultValue[0] = "";
        }
        public long GetnbRow()
        {
            return ValuesL[0].Count;
        }
        public long GetnbCol()
        {
            return nbCol;
        }

        /// <summary>
        /// The search ignores case and covers indexes 1 to nbCol, so it never returns 0. It returns
        /// -1 when no column matches.
        /// </summary>
        public long GetColIndex(string inColFieldName)
        {
            long R = -1;
            string a = inColFieldName.ToUpper();

            for (long i = 1; i <= nbCol; ++i)
            {
                if (ColFieldName[i].ToUpper() == a)
                {
                    R = i;
                    break;
                }
            }

            return R;
        }

        /// <summary>
        /// An existing name returns its index and leaves its default unchanged. A full table
        /// returns -1. Example: with 2 rows, AddCol("Qty", "0") sets nbCol to 1, stores the default
        /// "0", and fills ValuesL[1] with ["0", "0"].
        /// </summary>
        public long AddCol(string inColFieldName, string inColDefaultValue = "*UNDEF*")
        {
            long R = GetColIndex(inColFieldName);

            if (R == -1)
            {
                if (nbCol < MaxCol - 1)
                {
                    ++nbCol;
                    // The name is stored before SetColDefaultValue runs, because that call runs
                    // AddCol again. Finding the name then returns nbCol instead of recursing.
                    ColFieldName[nbCol] = inColFieldName;

                    SetColDefaultValue(inColFieldName, inColDefaultValue);
                    // Rows already in the table get the new column's default.
                    ValuesL[nbCol] = new List<string>(System.Linq.Enumerable.Repeat(inColDefaultValue, (int)GetnbRow()));

                    R = nbCol;
                }
            }

            return R;
        }
        /// <summary>
        /// Index 0 returns the empty name set by Zap.
        /// </summary>
        public string GetColFieldNameByIndex(long innbCol)
        {
            string R = "*NULL*";

            if (innbCol <= nbCol)
            {
                R = ColFieldName[innbCol];
            }

            return R;
        }

        /// <summary>
        /// Every column, slot 0 included, gets its default once per new row. An inNbRow of 0 or
        /// less adds nothing. The method returns the total row count.
        /// </summary>
        public long AddRow(long inNbRow = 1)
        {
            long R = -1;

            for (long i = 0; i < inNbRow; ++i)
            {
                for (long j = 0; j <= nbCol; ++j)
                {
                    ValuesL[j].Add(ColDefaultValue[j]);
                }
            }

            R = GetnbRow();

            return R;
        }

        /// <summary>
        /// Row 1 maps to list position 0. The method returns false for an unknown column or a row
        /// beyond the count.
        /// </summary>
        public bool SetValue(string inColFieldName, long inRaw, string inValue)
        {
            bool R = false;

            long i = GetColIndex(inColFieldName);

            if (i > 0 & inRaw <= GetnbRow())
            {
                ValuesL[i][(int)inRaw - 1] = inValue;
                R = true;
            }

            return R;
        }
        public string GetValue(string inColFieldName, long inRaw)
        {
            string R = "*NULL*";

            long i = GetColIndex(inColFieldName);

            if (i > 0 & inRaw <= GetnbRow())
            {
                // Row 0 returns the name as the caller spelled it, not the stored spelling.
                if (inRaw == 0)
                {
                    R = inColFieldName;
                }
                else
                {
                    R = ValuesL[i][(int)inRaw - 1];
                }
            }

            return R;
        }

        /// <summary>
        /// For a new name, AddCol pre-fills existing rows with "*UNDEF*". The default set here
        /// reaches only rows added later.
        /// </summary>
        public long SetColDefaultValue(string inColFieldName, string inColDefaultValue)
        {
            long R = AddCol(inColFieldName, "*UNDEF*");
            if (R >= 0)
            {
                ColDefaultValue[R] = inColDefaultValue;
            }
            return R;
        }
        public bool dumpXML(string TargetFileName)
        {
            return false;
        }
        public bool dumpXLS(string TargetFileName)
        {
            return false;
        }
        public bool readCSV(string SourceFileName)
        {
            return false;
        }

        /// <summary>
        /// The file is read with the system default encoding. The method returns false if the file
        /// cannot be opened or is empty. A file with only a header line returns true with zero
        /// rows.
        /// </summary>
        public bool ReadTSF(string SourceFileName)
        {
            bool R = true;
            string[] LaLecture;
            string Ligne;
            char SepTSF = '\t';
            System.IO.StreamReader sr = null;
            Zap();

            try
            {
                sr = new System.IO.StreamReader(SourceFileName, System.Text.Encoding.Default);
            }
            catch
            {
                // After a failed open, sr stays null, so the next block takes its else branch.
                R = false;
            }

            // The reader is closed however the reading ends, an empty file included.
            try
            {
                if (sr != null && !sr.EndOfStream)
                {
                    Ligne = sr.ReadLine();
                    string[] Entete = Ligne.Split(SepTSF);

                    foreach (string i in Entete)
                    {
                        // Header names that differ only in case map to one column.
                        AddCol(i.Trim());
                    }
                    while (!sr.EndOfStream)
                    {
                        Ligne = sr.ReadLine();
                        LaLecture = Ligne.Split(SepTSF);

                        int j = 0;
                        AddRow(1);
                        // Cells are filled into the row just added, each under the name of the
                        // header field at its position, so a repeated name writes its earlier
                        // column. Fields past the header get the name "*NULL*" and are dropped.
                        // Missing fields keep the column default.
                        foreach (string i in LaLecture)
                        {
                            ++j;
                            SetValue(j <= Entete.Length ? Entete[j - 1].Trim() : "*NULL*", GetnbRow(), i);
                        }
                    }
                }
                else
                {
                    R = false;
                }
            }
            finally
            {
                if (sr != null) { sr.Close(); }
            }

            return R;
        }

        public bool readCSVPhoneFile(string SourceFileName)
        {
            return false;
        }

    }
}
