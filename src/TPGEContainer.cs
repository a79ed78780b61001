/*
 * Wraps every database call the application makes against two catalogs: a main one reached through
 * the public Connectionstring and a calibration one reached through the fixed CalConnectionString.
 * Almost every method opens its own short-lived connection inside a using block and runs one text
 * query, scalar function or stored procedure. It copies the result into a DataTable, list, scalar
 * or out parameter and closes the connection on exit. Every method except OpenConnection and
 * CloseConnection catches all exceptions and returns its starting default, such as 0, an empty
 * string, an empty or partly filled table, or false. The only shared connection is the private cnn
 * field, so OpenConnection, GetLastDataReceivedPage and CloseConnection must run in that order;
 * session state lives in the sessionVariables table.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Globalization;

namespace TPGEContainers
{
    /// <summary>
    /// Instances hold nothing but the two connection strings and the optional shared connection, so
    /// one instance can serve any number of calls. Reassigning Connectionstring, directly or
    /// through CreateConnectionString, redirects every later main-catalog call but leaves
    /// calibration reads where they were.
    /// </summary>
    public class TPGEContainer
    {

        /// <summary>
        /// Default value for Connectionstring: the TPGE catalog on the local named instance, using
        /// Windows authentication, so no credentials are carried in the text.
        /// </summary>
        protected const string SQL_CONNECTION_STRING = "Data Source=.\\SQLEXPRESS;Initial Catalog=TPGE;Trusted_Connection=Yes";
        /// <summary>
        /// Default value for CalConnectionString, identical to the main string except that it names
        /// the TPGE_Cal catalog; only the calibration readers near the end of the class use it.
        /// </summary>
        protected const string CAL_SQL_CONNECTION_STRING = "Data Source=.\\SQLEXPRESS;Initial Catalog=TPGE_Cal;Trusted_Connection=Yes";

        /// <summary>
        /// Shared connection used only by OpenConnection, CloseConnection and
        /// GetLastDataReceivedPage. Every other method opens a local connection of its own, most of
        /// them named cnn and so shadowing this field, which means those methods neither need this
        /// field opened nor change its state.
        /// </summary>
        private SqlConnection cnn;

        /// <summary>
        /// Read afresh by each method when it builds its connection, so a change takes effect on
        /// the next call. The shared cnn keeps whatever string it was created with.
        /// </summary>
        public string Connectionstring = SQL_CONNECTION_STRING;

        /// <summary>
        /// Nothing in this class reassigns this string, so CreateConnectionString does not move
        /// calibration reads to another computer; they stay on the local calibration catalog.
        /// </summary>
        private string CalConnectionString = CAL_SQL_CONNECTION_STRING;

        /// <summary>
        /// Nothing to initialise: both connection strings already hold their defaults from the
        /// field initialisers, and cnn stays null until OpenConnection runs.
        /// </summary>
        public TPGEContainer()
        {

        }

        /// <summary>
        /// Replaces Connectionstring so that later main-catalog calls reach the TPGE catalog on
        /// computername with Windows authentication and a 30 second connect timeout. The name is
        /// inserted exactly as given, so it may carry an instance suffix. Nothing is checked here;
        /// a bad name only shows up when the next call fails and returns its default.
        /// </summary>
        public void CreateConnectionString(string computername)
        {
            Connectionstring = "Data Source=" + computername + ";DataBase=TPGE;Integrated Security=True;Connect Timeout=30;User Instance=False";
        }


        /// <summary>
        /// Probes the database by actually reading the ownAlt session variable rather than only
        /// opening a connection. The result is true only when the open, the query and the unboxing
        /// to double all succeed. So a reachable server with no ownAlt row still reports false,
        /// because ExecuteScalar returns null and the cast throws.
        /// </summary>
        public bool IsConnectedToDB()
        {
            bool isConnected = false;

            try
            {
                string sqlCommand = "SELECT floatValue FROM sessionVariables WHERE (varName = 'ownAlt')";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    // This is an unboxing cast, so the column must arrive as a SQL float (a .NET
                    // double). A real, decimal or NULL value throws here, and the method reports
                    // false even though the query ran.
                    double dValue = (double)myCommand.ExecuteScalar();

                    isConnected = true;

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;

                isConnected = false;
            }
            return (isConnected);
        }

        /// <summary>
        /// Looks up the numeric type id of a frame type name in bin_frameTypes, sending a null name
        /// as an empty string. Convert.ToByte turns a missing row (null) into 0, while an id above
        /// 255 or a NULL value throws and is also reported as 0. So 0 means not found and failed
        /// alike.
        /// </summary>
        public byte GetTypeMaskID(string name)
        {
            byte typeid = 0;

            try
            {
                string sqlCommand = "SELECT typeId FROM bin_frameTypes WHERE typeName = @typeName";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };
                    myCommand.Parameters.Add(new SqlParameter("@typeName", name ?? ""));

                    typeid = Convert.ToByte(myCommand.ExecuteScalar());


                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;

                typeid = 0;
            }
            return (typeid);
        }

        /// <summary>
        /// Returns the MaskName of one binMask row. With no row, ExecuteScalar gives null and the
        /// ToString call throws, leaving the empty string. A NULL name comes back as DBNull, whose
        /// text is also empty, so callers cannot tell the two cases apart.
        /// </summary>
        public string GetMaskIDName(int maskId)
        {
            string maskName = "";

            try
            {
                // maskId is an int, so the text always holds a plain decimal integer, for example
                // "maskId = 42" or "maskId = -1".
                string sqlCommand = "SELECT MaskName FROM binMask WHERE maskId = " + maskId;

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    maskName = myCommand.ExecuteScalar().ToString();
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
            return (maskName);
        }


        /// <summary>
        /// Finds the DMEChannels row whose VOR equals value and returns its Channel column as text.
        /// When no row matches, ExecuteScalar returns null and ToString throws, so the method
        /// returns the empty string; a failed connection gives the same result.
        /// </summary>
        public string GetDMEChannel(double value)
        {
            string channel = "";

            try
            {
                // Invariant culture keeps "." as the decimal separator whatever the machine
                // locale, so 108.05 is written as "VOR = 108.05" and not "108,05", which would not
                // read as one number. The comparison is exact equality, so value must match the
                // stored number exactly.
                string sqlCommand = "SELECT Channel FROM DMEChannels WHERE VOR = " + value.ToString(CultureInfo.InvariantCulture);

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    channel = myCommand.ExecuteScalar().ToString();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;

            }

            return (channel);
        }

        /// <summary>
        /// Reverse of GetDMEChannel: returns the VOR stored for a channel name, with null sent as
        /// an empty string. It returns 108.0 when the name is unknown (the null result fails the
        /// unboxing), when the column is not a SQL float, or when the call fails.
        /// </summary>
        public double GetDMEVOR(string channel)
        {
            double vor = 108.0;

            try
            {
                string sqlCommand = "SELECT VOR FROM DMEChannels WHERE Channel = @channel";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };
                    myCommand.Parameters.Add(new SqlParameter("@channel", channel ?? ""));

                    vor = (double)myCommand.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return (vor);
        }


        /// <summary>
        /// Passes sdata unchanged to the Cal_execStr procedure as its data parameter. It connects
        /// through Connectionstring, not CalConnectionString, so the procedure runs in the main
        /// catalog. Nothing is returned, and a failure leaves no sign for the caller.
        /// </summary>
        public void ExecuteCalExecStr(string sdata)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand() { Connection = cnn, CommandType = CommandType.StoredProcedure };
                    myCommand.CommandText = "Cal_execStr";

                    SqlParameter param1 = new SqlParameter("data", sdata);

                    myCommand.Parameters.Add(param1);

                    myCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Runs caller-supplied SQL text on the main catalog. ExecuteScalar is used, so any result
        /// set is read only as far as its first value, and that value is discarded. The caller
        /// learns nothing about success or failure.
        /// </summary>
        public void ExecuteSQLCommand(string command)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(command, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    myCommand.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Reads every row from receiverUpd_view when update is true, otherwise from
        /// lastReceivedStr. It then rewrites column 5 of each row in place, inserting a space after
        /// every 28 characters. Fill takes the columns and their types from the view itself, unlike
        /// the fixed-column readers further on.
        /// </summary>
        public DataTable GetLastRcvdSquitters(bool update)
        {
            DataTable DataValues = new DataTable();

            try
            {
                string sqlCommand = "";
                if (update)
                {
                    sqlCommand = "Select * From receiverUpd_view";
                }
                else
                {
                    sqlCommand = "Select * From lastReceivedStr";
                }

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(DataValues);

                    //add space after 224 bits
                    for (int index = 0; index < DataValues.Rows.Count; index++)
                    {
                        // Column 5 is chosen by position. A view with fewer than six columns
                        // throws here, and the catch returns the table with every row loaded but
                        // none reformatted. Writing the text back also needs that column to accept
                        // a string.
                        string hex = DataValues.Rows[index][5].ToString();
                        int count = hex.Length;
                        // Worked example for a 56 character value. count/28 is 2. i=1 inserts at
                        // 28, making the string 57 long. i=2 inserts at 28*2+1 = 57, the new end,
                        // because the i-1 term skips the spaces already added. So lengths that are
                        // exact multiples of 28 also get a trailing space, while a 30 character
                        // value gets one space, at index 28.
                        for (int i = 1; i <= (count / 28); i++)
                        {
                            hex = hex.Insert(28 * i + (i - 1), " ");

                        }
                        DataValues.Rows[index][5] = hex;
                    }

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Returns all rows of lastReceivedStr with column 5 split into 28 character groups,
        /// exactly as GetLastRcvdSquitters(false) does. This includes the trailing space when the
        /// length is a multiple of 28.
        /// </summary>
        public DataTable GetLastContinuousRcvdSquitters()
        {
            DataTable DataValues = new DataTable();
            try
            {
                string sqlCommand = "Select * From lastReceivedStr";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(DataValues);

                    //add space after 224 bits
                    for (int index = 0; index < DataValues.Rows.Count; index++)
                    {
                        // The same positional rule applies: a view with fewer than six columns
                        // throws on the first row, and the table comes back loaded but
                        // unformatted.
                        string hex = DataValues.Rows[index][5].ToString();
                        int count = hex.Length;
                        for (int i = 1; i <= (count / 28); i++)
                        {
                            hex = hex.Insert(28 * i + (i - 1), " ");

                        }
                        DataValues.Rows[index][5] = hex;
                    }

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Runs getUpdRecords and copies each reader row into a table with nine fixed columns.
        /// Field 5, which lands in the Data column by position, is grouped into 28 character
        /// chunks. Columns are matched only by position, so the procedure's field order must match
        /// the names added here.
        /// </summary>
        public DataTable GetLastUpdateRcvdSquitters()
        {
            DataTable DataValues = new DataTable();

            try
            {
                // Columns.Add with only a name creates string columns. That is why every field is
                // turned into text with ToString before the row is added; NULLs become empty
                // strings.
                DataValues.Columns.Add("SquitterID");
                DataValues.Columns.Add("TypeName");
                DataValues.Columns.Add("MaskName");
                DataValues.Columns.Add("AA");
                DataValues.Columns.Add("Antenna");
                DataValues.Columns.Add("Data");
                DataValues.Columns.Add("TimeStamp");
                DataValues.Columns.Add("BackForeColor");
                DataValues.Columns.Add("Size");


                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand()
                    {
                        Connection = cnn,
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "getUpdRecords"
                    };

                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        // The array is sized by the procedure's field count, not by the nine
                        // columns. Fewer fields leave the trailing columns null. More than nine
                        // make Rows.Add throw, which ends the read with the earlier rows kept.
                        string[] fields = new string[myReader.FieldCount];
                        for (int i = 0; i < myReader.FieldCount; i++)
                        {
                            if (i == 5)
                            {
                                string hex = myReader[i].ToString();
                                int count = hex.Length;
                                // Same insertion arithmetic as GetLastRcvdSquitters: each
                                // insertion point is moved on by the j-1 spaces already inserted.
                                for (int j = 1; j <= (count / 28); j++)
                                {
                                    hex = hex.Insert(28 * j + (j - 1), " ");

                                }
                                fields[i] = hex;
                            }
                            else
                            {
                                fields[i] = myReader[i].ToString();
                            }

                        }
                        DataValues.Rows.Add(fields);
                    }

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Returns every row of HwExecParsedFrames, oldest ms first, with the column set taken from
        /// the view. Nothing is filtered or reformatted.
        /// </summary>
        public DataTable GetParsedFrames()
        {
            DataTable DataValues = new DataTable();

            try
            {
                string sqlCommand = "Select * From HwExecParsedFrames Order By ms ASC";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);
                    // Raised from the default of 30 seconds to 300, because the whole view is read
                    // unfiltered and sorted. A query that still runs longer times out, is caught,
                    // and the table is returned as it stands.
                    myCommand.CommandTimeout = 300;

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(DataValues);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Calls getLastRcvdFrames, sending count, time and sort as cnt, relative and asc. It
        /// builds the same nine string columns as GetLastUpdateRcvdSquitters, with field 5 grouped
        /// in 28 character chunks. The three ints are passed as given; what each value selects is
        /// decided by the procedure.
        /// </summary>
        public DataTable GetRcvdSquitters(int count, int time, int sort)
        {
            DataTable DataValues = new DataTable();

            try
            {
                DataValues.Columns.Add("SquitterID");
                DataValues.Columns.Add("TypeName");
                DataValues.Columns.Add("MaskName");
                DataValues.Columns.Add("AA");
                DataValues.Columns.Add("Antenna");
                DataValues.Columns.Add("Data");
                DataValues.Columns.Add("TimeStamp");
                DataValues.Columns.Add("BackForeColor");
                DataValues.Columns.Add("Size");


                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand()
                    {
                        Connection = cnn,
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "getLastRcvdFrames"
                    };

                    SqlParameter param1 = new SqlParameter("cnt", count);
                    myCommand.Parameters.Add(param1);

                    SqlParameter param2 = new SqlParameter("relative", time);
                    myCommand.Parameters.Add(param2);

                    SqlParameter param3 = new SqlParameter("asc", sort);
                    myCommand.Parameters.Add(param3);

                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        // As in GetLastUpdateRcvdSquitters, a row with more than nine fields makes
                        // Rows.Add throw, and the rows read before it are kept.
                        string[] fields = new string[myReader.FieldCount];
                        for (int i = 0; i < myReader.FieldCount; i++)
                        {
                            if (i == 5)
                            {
                                string hex = myReader[i].ToString();
                                int squittercnt = hex.Length;
                                // squittercnt counts characters in the field, not squitters. With
                                // 84 characters it inserts spaces at 28, 57 and 86, and the last
                                // of these is at the end of the string.
                                for (int j = 1; j <= (squittercnt / 28); j++)
                                {
                                    hex = hex.Insert(28 * j + (j - 1), " ");

                                }
                                fields[i] = hex;
                            }
                            else
                            {
                                fields[i] = myReader[i].ToString();
                            }
                        }
                        DataValues.Rows.Add(fields);
                    }
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Runs getLastRcvdReply into the nine string columns. Field 5 is not regrouped, so the
        /// Data text comes back exactly as the procedure returns it, with NULLs as empty strings.
        /// </summary>
        public DataTable GetRcvdReplySquitters()
        {
            DataTable DataValues = new DataTable();

            try
            {
                DataValues.Columns.Add("SquitterID");
                DataValues.Columns.Add("TypeName");
                DataValues.Columns.Add("MaskName");
                DataValues.Columns.Add("AA");
                DataValues.Columns.Add("Antenna");
                DataValues.Columns.Add("Data");
                DataValues.Columns.Add("TimeStamp");
                DataValues.Columns.Add("BackForeColor");
                DataValues.Columns.Add("Size");


                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand()
                    {
                        Connection = cnn,
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "getLastRcvdReply"
                    };

                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        string[] fields = new string[myReader.FieldCount];
                        for (int i = 0; i < myReader.FieldCount; i++)
                        {
                            fields[i] = myReader[i].ToString();

                        }
                        DataValues.Rows.Add(fields);
                    }

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }


        /// <summary>
        /// Calls HwExecDecodeFieldProc with a mask id, a start bit and the raw frame bytes, and
        /// returns the first column as an int. value is reassigned inside both loops, so the answer
        /// is the first field of the last row read. No rows gives 0.
        /// </summary>
        public int GetDecodeFieldValue(int maskid, int startbit, byte[] data)
        {
            int value = 0;

            try
            {

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "HwExecDecodeFieldProc";
                    SqlParameter param1 = new SqlParameter("maskId", maskid);
                    myCommand.Parameters.Add(param1);

                    SqlParameter param2 = new SqlParameter("startBit", startbit);
                    myCommand.Parameters.Add(param2);

                    SqlParameter param3 = new SqlParameter("data", data);
                    myCommand.Parameters.Add(param3);

                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        string[] fields = new string[myReader.FieldCount];

                        for (int i = 0; i < myReader.FieldCount; i++)
                        {
                            fields[i] = myReader[i].ToString();
                            // Convert.ToInt32 parses text: "42" gives 42. An empty string from a
                            // NULL, or a decimal such as "3.5", throws FormatException, and the
                            // catch returns whatever the previous row left, or 0.
                            value = Convert.ToInt32(fields[0]);

                        }
                    }

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return value;
        }

        /// <summary>
        /// Same flow as GetDecodeFieldValue, run through sp_GetFieldValueFromData. The first field
        /// of the last row wins, and text that will not parse ends the read, keeping the value from
        /// the previous row.
        /// </summary>
        public int GetFieldValue(int maskid, int startbit, byte[] data)
        {
            int value = 0;

            try
            {

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_GetFieldValueFromData";
                    SqlParameter param1 = new SqlParameter("maskId", maskid);
                    myCommand.Parameters.Add(param1);

                    SqlParameter param2 = new SqlParameter("startBit", startbit);
                    myCommand.Parameters.Add(param2);

                    SqlParameter param3 = new SqlParameter("data", data);
                    myCommand.Parameters.Add(param3);

                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        string[] fields = new string[myReader.FieldCount];

                        for (int i = 0; i < myReader.FieldCount; i++)
                        {
                            fields[i] = myReader[i].ToString();
                            value = Convert.ToInt32(fields[0]);

                        }
                    }

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return value;
        }


        /// <summary>
        /// Decodes a frame against one mask through decodeFrameForMaskId and returns one row per
        /// field with seventeen string columns. UpdateDecodedFields and
        /// UpdateModeCReplyDecodedFields read this layout by position: FieldID at 0, Value at 2,
        /// Note at 8 and ValueInvalid at 16. Keep this column order.
        /// </summary>
        public DataTable GetMaskIDFieldsCollection(int maskid, byte[] frame)
        {
            DataTable DataValues = new DataTable();

            try
            {
                DataValues.Columns.Add("FieldID");
                DataValues.Columns.Add("FieldName");
                DataValues.Columns.Add("Value");
                DataValues.Columns.Add("Unit");
                DataValues.Columns.Add("StartBit");
                DataValues.Columns.Add("MaxBits");
                DataValues.Columns.Add("Format");
                DataValues.Columns.Add("LSB");
                DataValues.Columns.Add("Note");
                DataValues.Columns.Add("Low");
                DataValues.Columns.Add("High");
                DataValues.Columns.Add("Precision");
                DataValues.Columns.Add("CodingID");
                DataValues.Columns.Add("Editable");
                DataValues.Columns.Add("Visible");
                DataValues.Columns.Add("IncludeInvalid");
                DataValues.Columns.Add("ValueInvalid");


                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand()
                    {
                        Connection = cnn,
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "decodeFrameForMaskId"
                    };

                    SqlParameter param1 = new SqlParameter("maskID", maskid);
                    myCommand.Parameters.Add(param1);

                    SqlParameter param2 = new SqlParameter("data", frame);
                    myCommand.Parameters.Add(param2);


                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        string[] fields = new string[myReader.FieldCount];
                        for (int i = 0; i < myReader.FieldCount; i++)
                        {
                            // Text longer than one character is trimmed, and shorter text is kept
                            // as it is. So "  12.5 " becomes "12.5", while a lone " " stays a
                            // space and an empty string stays empty.
                            fields[i] = (myReader[i].ToString().Length > 1) ? myReader[i].ToString().Trim() : myReader[i].ToString();
                        }
                        DataValues.Rows.Add(fields);
                    }

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Overload that calls sp_decodeFrameForMaskId instead and adds vlat and vlong as
        /// vlatpartner and vlongpartner. The output keeps the same seventeen columns and the same
        /// trimming.
        /// </summary>
        public DataTable GetMaskIDFieldsCollection(int maskid, byte[] frame, int vlat, int vlong)
        {
            DataTable DataValues = new DataTable();

            try
            {
                DataValues.Columns.Add("FieldID");
                DataValues.Columns.Add("FieldName");
                DataValues.Columns.Add("Value");
                DataValues.Columns.Add("Unit");
                DataValues.Columns.Add("StartBit");
                DataValues.Columns.Add("MaxBits");
                DataValues.Columns.Add("Format");
                DataValues.Columns.Add("LSB");
                DataValues.Columns.Add("Note");
                DataValues.Columns.Add("Low");
                DataValues.Columns.Add("High");
                DataValues.Columns.Add("Precision");
                DataValues.Columns.Add("CodingID");
                DataValues.Columns.Add("Editable");
                DataValues.Columns.Add("Visible");
                DataValues.Columns.Add("IncludeInvalid");
                DataValues.Columns.Add("ValueInvalid");


                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand()
                    {
                        Connection = cnn,
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "sp_decodeFrameForMaskId"
                    };

                    SqlParameter param1 = new SqlParameter("maskID", maskid);
                    myCommand.Parameters.Add(param1);

                    SqlParameter param2 = new SqlParameter("data", frame);
                    myCommand.Parameters.Add(param2);

                    SqlParameter param3 = new SqlParameter("vlatpartner", vlat);
                    myCommand.Parameters.Add(param3);

                    SqlParameter param4 = new SqlParameter("vlongpartner", vlong);
                    myCommand.Parameters.Add(param4);


                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        string[] fields = new string[myReader.FieldCount];
                        for (int i = 0; i < myReader.FieldCount; i++)
                        {
                            // Same trim rule as the two-argument overload, so the positions
                            // UpdateDecodedFields reads hold the same kind of text whichever
                            // overload produced the table.
                            fields[i] = (myReader[i].ToString().Length > 1) ? myReader[i].ToString().Trim() : myReader[i].ToString();
                        }
                        DataValues.Rows.Add(fields);
                    }

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Uses the same decodeFrameForMaskId procedure as the two-argument
        /// GetMaskIDFieldsCollection and adds frombit and tobit as fromBitPos and toBitPos. What
        /// the procedure does with those bounds is up to it; the output keeps the seventeen-column
        /// layout.
        /// </summary>
        public DataTable GetMaskIDMEFieldsCollection(int maskid, byte[] frame, int frombit, int tobit)
        {
            DataTable DataValues = new DataTable();

            try
            {
                DataValues.Columns.Add("FieldID");
                DataValues.Columns.Add("FieldName");
                DataValues.Columns.Add("Value");
                DataValues.Columns.Add("Unit");
                DataValues.Columns.Add("StartBit");
                DataValues.Columns.Add("MaxBits");
                DataValues.Columns.Add("Format");
                DataValues.Columns.Add("LSB");
                DataValues.Columns.Add("Note");
                DataValues.Columns.Add("Low");
                DataValues.Columns.Add("High");
                DataValues.Columns.Add("Precision");
                DataValues.Columns.Add("CodingID");
                DataValues.Columns.Add("Editable");
                DataValues.Columns.Add("Visible");
                DataValues.Columns.Add("IncludeInvalid");
                DataValues.Columns.Add("ValueInvalid");


                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand()
                    {
                        Connection = cnn,
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "decodeFrameForMaskId"
                    };

                    SqlParameter param1 = new SqlParameter("maskID", maskid);
                    myCommand.Parameters.Add(param1);

                    SqlParameter param2 = new SqlParameter("data", frame);
                    myCommand.Parameters.Add(param2);

                    SqlParameter param3 = new SqlParameter("fromBitPos", frombit);
                    myCommand.Parameters.Add(param3);

                    SqlParameter param4 = new SqlParameter("toBitPos", tobit);
                    myCommand.Parameters.Add(param4);

                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        string[] fields = new string[myReader.FieldCount];
                        for (int i = 0; i < myReader.FieldCount; i++)
                        {
                            fields[i] = (myReader[i].ToString().Length > 1) ? myReader[i].ToString().Trim() : myReader[i].ToString();
                        }
                        DataValues.Rows.Add(fields);
                    }

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Combines both extras, the bit bounds and vlat/vlong, through sp_decodeFrameForMaskId.
        /// The output has the same seventeen columns and trimming, so it can be written back by
        /// UpdateDecodedFields.
        /// </summary>
        public DataTable GetMaskIDMEFieldsCollection(int maskid, byte[] frame, int frombit, int tobit, int vlat, int vlong)
        {
            DataTable DataValues = new DataTable();

            try
            {
                DataValues.Columns.Add("FieldID");
                DataValues.Columns.Add("FieldName");
                DataValues.Columns.Add("Value");
                DataValues.Columns.Add("Unit");
                DataValues.Columns.Add("StartBit");
                DataValues.Columns.Add("MaxBits");
                DataValues.Columns.Add("Format");
                DataValues.Columns.Add("LSB");
                DataValues.Columns.Add("Note");
                DataValues.Columns.Add("Low");
                DataValues.Columns.Add("High");
                DataValues.Columns.Add("Precision");
                DataValues.Columns.Add("CodingID");
                DataValues.Columns.Add("Editable");
                DataValues.Columns.Add("Visible");
                DataValues.Columns.Add("IncludeInvalid");
                DataValues.Columns.Add("ValueInvalid");


                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand()
                    {
                        Connection = cnn,
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "sp_decodeFrameForMaskId"
                    };

                    SqlParameter param1 = new SqlParameter("maskID", maskid);
                    myCommand.Parameters.Add(param1);

                    SqlParameter param2 = new SqlParameter("data", frame);
                    myCommand.Parameters.Add(param2);

                    SqlParameter param3 = new SqlParameter("fromBitPos", frombit);
                    myCommand.Parameters.Add(param3);

                    SqlParameter param4 = new SqlParameter("toBitPos", tobit);
                    myCommand.Parameters.Add(param4);

                    SqlParameter param5 = new SqlParameter("vlatpartner", vlat);
                    myCommand.Parameters.Add(param5);

                    SqlParameter param6 = new SqlParameter("vlongpartner", vlong);
                    myCommand.Parameters.Add(param6);

                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        string[] fields = new string[myReader.FieldCount];
                        for (int i = 0; i < myReader.FieldCount; i++)
                        {
                            fields[i] = (myReader[i].ToString().Length > 1) ? myReader[i].ToString().Trim() : myReader[i].ToString();
                        }
                        DataValues.Rows.Add(fields);

                    }

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Stores value as the squitterId2decode session variable through
        /// sp_SetSessionVarInitValue. This is the integer setter also used by SetDO260,
        /// SetOEMSelected, SetForceGray and SetITStampCorrection; they differ only in the variable
        /// name.
        /// </summary>
        public void SetSquitterID(int value)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_SetSessionVarInitValue";
                    SqlParameter param1 = new SqlParameter("pVarName", "squitterId2decode");
                    myCommand.Parameters.Add(param1);
                    SqlParameter param2 = new SqlParameter("@pintValue", value);
                    myCommand.Parameters.Add(param2);
                    myCommand.ExecuteNonQuery();


                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Reads the floatValue column of the DO-260 session variable, whereas SetDO260 sends an
        /// int through sp_SetSessionVarInitValue. A missing row, a NULL or a non-float column makes
        /// the unboxing throw, giving 0.
        /// </summary>
        public double GetDO260()
        {
            double value = 0;

            try
            {
                string sqlCommand = "SELECT floatValue FROM sessionVariables WHERE (varName = 'DO-260')";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    value = (double)myCommand.ExecuteScalar();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
            return (value);
        }

        /// <summary>
        /// Integer counterpart of GetDO260. It writes through the same procedure as SetSquitterID,
        /// with DO-260 as the variable name.
        /// </summary>
        public void SetDO260(int value)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_SetSessionVarInitValue";
                    SqlParameter param1 = new SqlParameter("pVarName", "DO-260");
                    myCommand.Parameters.Add(param1);
                    SqlParameter param2 = new SqlParameter("@pintValue", value);
                    myCommand.Parameters.Add(param2);
                    myCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }


        /// <summary>
        /// Decodes a whole raw frame with decodeFrame, without a mask id, into fifteen string
        /// columns. This layout ends with IncludeInvalid, ValueInvalid and CodingID and has no
        /// Editable or Visible, so index 16 does not exist. Passing this table to
        /// UpdateDecodedFields therefore throws on the first row before anything is written.
        /// </summary>
        public DataTable GetSquitterIDFieldsCollection(byte[] frame)
        {
            DataTable DataValues = new DataTable();

            try
            {
                DataValues.Columns.Add("FieldID");
                DataValues.Columns.Add("FieldName");
                DataValues.Columns.Add("Value");
                DataValues.Columns.Add("Unit");
                DataValues.Columns.Add("StartBit");
                DataValues.Columns.Add("MaxBits");
                DataValues.Columns.Add("Format");
                DataValues.Columns.Add("LSB");
                DataValues.Columns.Add("Note");
                DataValues.Columns.Add("Low");
                DataValues.Columns.Add("High");
                DataValues.Columns.Add("Precision");
                DataValues.Columns.Add("IncludeInvalid");
                DataValues.Columns.Add("ValueInvalid");
                DataValues.Columns.Add("CodingID");

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand()
                    {
                        Connection = cnn,
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "decodeFrame"
                    };

                    SqlParameter param1 = new SqlParameter("dataPrm", frame);

                    myCommand.Parameters.Add(param1);


                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        string[] fields = new string[myReader.FieldCount];
                        for (int i = 0; i < myReader.FieldCount; i++)
                        {
                            // Same trim rule as GetMaskIDFieldsCollection: only text longer than
                            // one character is trimmed.
                            fields[i] = (myReader[i].ToString().Length > 1) ? myReader[i].ToString().Trim() : myReader[i].ToString();

                        }
                        DataValues.Rows.Add(fields);
                    }

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Same as GetSquitterIDFieldsCollection(byte[]) but runs decodeFrameXPDR. The
        /// fifteen-column layout, the positional fill and the trimming are identical.
        /// </summary>
        public DataTable XPDR_GetSquitterIDFieldsCollection(byte[] frame)
        {
            DataTable DataValues = new DataTable();

            try
            {
                DataValues.Columns.Add("FieldID");
                DataValues.Columns.Add("FieldName");
                DataValues.Columns.Add("Value");
                DataValues.Columns.Add("Unit");
                DataValues.Columns.Add("StartBit");
                DataValues.Columns.Add("MaxBits");
                DataValues.Columns.Add("Format");
                DataValues.Columns.Add("LSB");
                DataValues.Columns.Add("Note");
                DataValues.Columns.Add("Low");
                DataValues.Columns.Add("High");
                DataValues.Columns.Add("Precision");
                DataValues.Columns.Add("IncludeInvalid");
                DataValues.Columns.Add("ValueInvalid");
                DataValues.Columns.Add("CodingID");

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand()
                    {
                        Connection = cnn,
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "decodeFrameXPDR"
                    };

                    SqlParameter param1 = new SqlParameter("dataPrm", frame);

                    myCommand.Parameters.Add(param1);


                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        string[] fields = new string[myReader.FieldCount];
                        for (int i = 0; i < myReader.FieldCount; i++)
                        {
                            fields[i] = (myReader[i].ToString().Length > 1) ? myReader[i].ToString().Trim() : myReader[i].ToString();

                        }
                        DataValues.Rows.Add(fields);
                    }

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Overload that sends frame, frameref and the mask id to decodeFrameFromRaw as dataPrm,
        /// dataPrmref and maskID. Names are matched by the procedure, so the order of Add calls
        /// does not matter. The output uses the fifteen-column layout.
        /// </summary>
        public DataTable GetSquitterIDFieldsCollection(int maskid, byte[] frame, byte[] frameref)
        {
            DataTable DataValues = new DataTable();

            try
            {
                DataValues.Columns.Add("FieldID");
                DataValues.Columns.Add("FieldName");
                DataValues.Columns.Add("Value");
                DataValues.Columns.Add("Unit");
                DataValues.Columns.Add("StartBit");
                DataValues.Columns.Add("MaxBits");
                DataValues.Columns.Add("Format");
                DataValues.Columns.Add("LSB");
                DataValues.Columns.Add("Note");
                DataValues.Columns.Add("Low");
                DataValues.Columns.Add("High");
                DataValues.Columns.Add("Precision");
                DataValues.Columns.Add("IncludeInvalid");
                DataValues.Columns.Add("ValueInvalid");
                DataValues.Columns.Add("CodingID");

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand()
                    {
                        Connection = cnn,
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "decodeFrameFromRaw"
                    };

                    SqlParameter param1 = new SqlParameter("dataPrm", frame);
                    myCommand.Parameters.Add(param1);

                    SqlParameter param2 = new SqlParameter("dataPrmref", frameref);
                    myCommand.Parameters.Add(param2);

                    SqlParameter param3 = new SqlParameter("maskID", maskid);
                    myCommand.Parameters.Add(param3);

                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        string[] fields = new string[myReader.FieldCount];
                        for (int i = 0; i < myReader.FieldCount; i++)
                        {
                            fields[i] = (myReader[i].ToString().Length > 1) ? myReader[i].ToString().Trim() : myReader[i].ToString();
                        }
                        DataValues.Rows.Add(fields);
                    }

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Decodes by id through UATdecodeRcvdFrame, sending uatid as msgId; no frame bytes are
        /// passed. The output uses the fifteen-column layout with the usual trimming.
        /// </summary>
        public DataTable GetUATIDFieldsCollection(int uatid)
        {
            DataTable DataValues = new DataTable();

            try
            {
                DataValues.Columns.Add("FieldID");
                DataValues.Columns.Add("FieldName");
                DataValues.Columns.Add("Value");
                DataValues.Columns.Add("Unit");
                DataValues.Columns.Add("StartBit");
                DataValues.Columns.Add("MaxBits");
                DataValues.Columns.Add("Format");
                DataValues.Columns.Add("LSB");
                DataValues.Columns.Add("Note");
                DataValues.Columns.Add("Low");
                DataValues.Columns.Add("High");
                DataValues.Columns.Add("Precision");
                DataValues.Columns.Add("IncludeInvalid");
                DataValues.Columns.Add("ValueInvalid");
                DataValues.Columns.Add("CodingID");

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand()
                    {
                        Connection = cnn,
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "UATdecodeRcvdFrame"
                    };

                    SqlParameter param1 = new SqlParameter("msgId", uatid);

                    myCommand.Parameters.Add(param1);


                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        string[] fields = new string[myReader.FieldCount];
                        for (int i = 0; i < myReader.FieldCount; i++)
                        {
                            fields[i] = (myReader[i].ToString().Length > 1) ? myReader[i].ToString().Trim() : myReader[i].ToString();

                        }
                        DataValues.Rows.Add(fields);
                    }

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }


        /// <summary>
        /// Returns viewMasksTrapped unchanged, with its columns and types taken from the view.
        /// </summary>
        public DataTable GetMasksTrappedCollection()
        {

            DataTable DataValues = new DataTable();
            try
            {
                string sqlCommand = "Select * From viewMasksTrapped";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(DataValues);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// With isffs true every filter group is returned; with false only those whose IsFFS is 0.
        /// GetCollectionMaskByMode and GetCollectionADSBMask apply the same isffs rule when they
        /// join binMask to filterGroups.
        /// </summary>
        public DataTable GetFilterGroupsCollection(bool isffs)
        {

            DataTable DataValues = new DataTable();
            try
            {
                string sqlCommand = "";

                if (isffs)
                {
                    sqlCommand = "Select * From viewFilterGroups";
                }
                else
                {
                    sqlCommand = "Select * From viewFilterGroups where IsFFS = 0";
                }


                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(DataValues);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Reads the table function trap_view_function for one group. The int is written into the
        /// SQL text as a decimal, so group 3 gives "trap_view_function ( 3)".
        /// </summary>
        public DataTable GetFilteredMasksCollection(int group)
        {

            DataTable DataValues = new DataTable();
            try
            {
                string sqlCommand = "Select * From trap_view_function ( " + group.ToString() + ")";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(DataValues);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Same as GetFilteredMasksCollection but reads hilite_view_function, giving the highlight
        /// list for one group.
        /// </summary>
        public DataTable GetHiLiteMasksCollection(int group)
        {

            DataTable DataValues = new DataTable();
            try
            {
                string sqlCommand = "Select * From hilite_view_function ( " + group.ToString() + ")";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(DataValues);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Unfiltered counterpart of GetHiLiteMasksCollection: it returns every row of
        /// viewMasksHilited.
        /// </summary>
        public DataTable GetMasksHilitedCollection()
        {

            DataTable DataValues = new DataTable();
            try
            {
                string sqlCommand = "Select * From viewMasksHilited";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(DataValues);
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Reads the five own-aircraft values in one query. Only floatValue is selected and there
        /// is no ORDER BY, so the table does not say which row is which variable, and a missing
        /// variable just means fewer rows. The individual GetOwn getters read each value by name.
        /// </summary>
        public DataTable GetOwnAircraft()
        {

            DataTable DataValues = new DataTable();
            try
            {
                string sqlCommand = "SELECT floatValue FROM sessionVariables WHERE (varName IN ('ownLat', 'ownLng', 'ownAlt', 'ownVelNS', 'ownVelEW'))";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter adap = new SqlDataAdapter();
                    adap.SelectCommand = myCommand;
                    adap.Fill(DataValues);
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;


        }

        /// <summary>
        /// Selects binMask rows whose type is any lmode value and whose registernumber equals
        /// register, with a hex rendering of the pattern as Frame. The clause is built as text:
        /// lmode {4, 5} and register 32 give "type IN (4,5) AND registernumber = 32".
        /// </summary>
        public DataTable GetCollectionBDSMaskByRegister(byte[] lmode, byte register)
        {
            DataTable DataValues = new DataTable();
            try
            {
                string nlmode = "(";

                for (int i = 0; i < lmode.Length; i++)
                {
                    nlmode = nlmode + lmode[i] + ",";
                }
                // Dropping the last character removes the trailing comma. With an empty array
                // nothing was appended, so the "(" is removed instead, the clause becomes ")" and
                // the query fails, leaving an empty table. A null array throws on Length with the
                // same result.
                nlmode = nlmode.Substring(0, nlmode.Length - 1) + ")";

                nlmode += " AND registernumber = " + register;

                string sql_cmd = "SELECT maskId, MaskName, pattern, dbo.util_varbinToHexstr(pattern, length) AS Frame, " +
                                    "length, type, registernumber FROM binMask WHERE type IN " + nlmode;

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sql_cmd, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(DataValues);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Writes ownLat through sp_SetSessionVariable, the float setter shared by all the
        /// own-aircraft setters; they differ only in the variable name. A failure is swallowed, so
        /// the stored value may stay unchanged without notice.
        /// </summary>
        public void SetOwnLatitude(double value)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_SetSessionVariable";
                    SqlParameter param1 = new SqlParameter("pVarName", "ownLat");
                    myCommand.Parameters.Add(param1);
                    SqlParameter param2 = new SqlParameter("@pfloatValue", value);
                    myCommand.Parameters.Add(param2);
                    myCommand.ExecuteNonQuery();


                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Reads ownLat back from floatValue. A missing row, a NULL, or a column that is not a SQL
        /// float each make the unboxing cast throw, so 0 is returned.
        /// </summary>
        public double GetOwnLatitude()
        {
            double value = 0;

            try
            {
                string sqlCommand = "SELECT floatValue FROM sessionVariables WHERE (varName = 'ownLat')";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    value = (double)myCommand.ExecuteScalar();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
            return (value);
        }

        /// <summary>
        /// Float setter for ownLng, the same procedure and pattern as SetOwnLatitude.
        /// </summary>
        public void SetOwnLongitude(double value)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_SetSessionVariable";
                    SqlParameter param1 = new SqlParameter("pVarName", "ownLng");
                    myCommand.Parameters.Add(param1);
                    SqlParameter param2 = new SqlParameter("@pfloatValue", value);
                    myCommand.Parameters.Add(param2);
                    myCommand.ExecuteNonQuery();


                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Reads ownLng. As with every float getter here, 0 stands for both a stored zero and any
        /// failure.
        /// </summary>
        public double GetOwnLongitude()
        {
            double value = 0;

            try
            {
                string sqlCommand = "SELECT floatValue FROM sessionVariables WHERE (varName = 'ownLng')";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    value = (double)myCommand.ExecuteScalar();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
            return (value);
        }

        /// <summary>
        /// Float setter for ownAlt. IsConnectedToDB probes this same variable, so it only reports
        /// true once an ownAlt row exists.
        /// </summary>
        public void SetOwnAltitude(double value)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_SetSessionVariable";
                    SqlParameter param1 = new SqlParameter("pVarName", "ownAlt");
                    myCommand.Parameters.Add(param1);
                    SqlParameter param2 = new SqlParameter("@pfloatValue", value);
                    myCommand.Parameters.Add(param2);
                    myCommand.ExecuteNonQuery();


                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Reads ownAlt with the same query that IsConnectedToDB uses for its probe. It returns 0
        /// on a missing row or a failed cast.
        /// </summary>
        public double GetOwnAltitude()
        {
            double value = 0;

            try
            {
                string sqlCommand = "SELECT floatValue FROM sessionVariables WHERE (varName = 'ownAlt')";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    value = (double)myCommand.ExecuteScalar();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
            return (value);
        }

        /// <summary>
        /// Float setter for ownVelNS through sp_SetSessionVariable.
        /// </summary>
        public void SetOwnNSVelocity(double value)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_SetSessionVariable";
                    SqlParameter param1 = new SqlParameter("pVarName", "ownVelNS");
                    myCommand.Parameters.Add(param1);
                    SqlParameter param2 = new SqlParameter("@pfloatValue", value);
                    myCommand.Parameters.Add(param2);
                    myCommand.ExecuteNonQuery();


                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Reads ownVelNS; it is one of the five values GetOwnAircraft also returns in bulk.
        /// </summary>
        public double GetOwnNSVelocity()
        {
            double value = 0;

            try
            {
                string sqlCommand = "SELECT floatValue FROM sessionVariables WHERE (varName = 'ownVelNS')";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    value = (double)myCommand.ExecuteScalar();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
            return (value);
        }

        /// <summary>
        /// Float setter for ownVelEW through sp_SetSessionVariable.
        /// </summary>
        public void SetOwnEWVelocity(double value)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_SetSessionVariable";
                    SqlParameter param1 = new SqlParameter("pVarName", "ownVelEW");
                    myCommand.Parameters.Add(param1);
                    SqlParameter param2 = new SqlParameter("@pfloatValue", value);
                    myCommand.Parameters.Add(param2);
                    myCommand.ExecuteNonQuery();


                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Reads ownVelEW and returns 0 on a missing row, a NULL or any failure.
        /// </summary>
        public double GetOwnEWVelocity()
        {
            double value = 0;

            try
            {
                string sqlCommand = "SELECT floatValue FROM sessionVariables WHERE (varName = 'ownVelEW')";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    value = (double)myCommand.ExecuteScalar();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
            return (value);
        }

        /// <summary>
        /// Reads ownVerticalRate. Unlike the five position and velocity values, it is not part of
        /// GetOwnAircraft's bulk query.
        /// </summary>
        public double GetOwnVerticalRate()
        {
            double value = 0;

            try
            {
                string sqlCommand = "SELECT floatValue FROM sessionVariables WHERE (varName = 'ownVerticalRate')";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    value = (double)myCommand.ExecuteScalar();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
            return (value);
        }

        /// <summary>
        /// Float setter for ownVerticalRate, the same pattern as the other own-aircraft setters.
        /// </summary>
        public void SetOwnVerticalRate(double value)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_SetSessionVariable";
                    SqlParameter param1 = new SqlParameter("pVarName", "ownVerticalRate");
                    myCommand.Parameters.Add(param1);
                    SqlParameter param2 = new SqlParameter("@pfloatValue", value);
                    myCommand.Parameters.Add(param2);
                    myCommand.ExecuteNonQuery();


                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// The address is an int, but the session store is written through the float setter, so the
        /// value is widened to double. Every int is exactly representable as a double, so
        /// GetOwnModeSAddress reads back the same number.
        /// </summary>
        public void SetOwnModeSAddress(int value)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_SetSessionVariable";
                    SqlParameter param1 = new SqlParameter("pVarName", "ownMSAddress");
                    myCommand.Parameters.Add(param1);
                    SqlParameter param2 = new SqlParameter("@pfloatValue", (double)value);
                    myCommand.Parameters.Add(param2);
                    myCommand.ExecuteNonQuery();


                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        public int GetOwnModeSAddress()
        {
            double value = 0;

            try
            {
                string sqlCommand = "SELECT floatValue FROM sessionVariables WHERE (varName = 'ownMSAddress')";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    value = (double)myCommand.ExecuteScalar();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
            // The (int) cast truncates toward zero. That is exact for values that
            // SetOwnModeSAddress wrote, while a fractional value stored some other way would lose
            // its fraction: 12.9 becomes 12.
            return ((int)value);
        }

        /// <summary>
        /// Float setter for ownHeading through sp_SetSessionVariable.
        /// </summary>
        public void SetOwnHeading(double value)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_SetSessionVariable";
                    SqlParameter param1 = new SqlParameter("pVarName", "ownHeading");
                    myCommand.Parameters.Add(param1);
                    SqlParameter param2 = new SqlParameter("@pfloatValue", value);
                    myCommand.Parameters.Add(param2);
                    myCommand.ExecuteNonQuery();


                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Reads ownHeading and returns 0 on a missing row, a NULL or a failed cast.
        /// </summary>
        public double GetOwnHeading()
        {
            double value = 0;

            try
            {
                string sqlCommand = "SELECT floatValue FROM sessionVariables WHERE (varName = 'ownHeading')";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    value = (double)myCommand.ExecuteScalar();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
            return (value);
        }

        /// <summary>
        /// Integer setter for the OEM session variable. It uses sp_SetSessionVarInitValue, not the
        /// float procedure, and GetOEMSelected reads the matching intValue column.
        /// </summary>
        public void SetOEMSelected(int value)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_SetSessionVarInitValue";
                    SqlParameter param1 = new SqlParameter("pVarName", "OEM");
                    myCommand.Parameters.Add(param1);
                    SqlParameter param2 = new SqlParameter("@pintValue", value);
                    myCommand.Parameters.Add(param2);
                    myCommand.ExecuteNonQuery();


                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Unlike the float getters, this reads intValue through Convert.ToInt64, so any integer
        /// column type works and a missing row (null) gives 0 instead of an exception. A NULL value
        /// arrives as DBNull, which throws and also gives 0.
        /// </summary>
        public int GetOEMSelected()
        {
            long value = 0;

            try
            {
                string sqlCommand = "SELECT intValue FROM sessionVariables WHERE (varName = 'OEM')";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    value = Convert.ToInt64(myCommand.ExecuteScalar());

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
            return ((int)value);
        }

        /// <summary>
        /// Integer setter for the forceGray session variable. This class has no matching getter.
        /// </summary>
        public void SetForceGray(int value)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_SetSessionVarInitValue";
                    SqlParameter param1 = new SqlParameter("pVarName", "forceGray");
                    myCommand.Parameters.Add(param1);
                    SqlParameter param2 = new SqlParameter("@pintValue", value);
                    myCommand.Parameters.Add(param2);
                    myCommand.ExecuteNonQuery();


                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Applies one trap status to every mask at once through allTraps; SetTrapMaskID changes a
        /// single mask.
        /// </summary>
        public void SetTrapMask(int status)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "allTraps";
                    SqlParameter param1 = new SqlParameter("trap", status);
                    myCommand.Parameters.Add(param1);
                    myCommand.ExecuteNonQuery();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Applies one highlight status to every mask through allHilites; SetHiLiteMaskID changes a
        /// single mask.
        /// </summary>
        public void SetHiLiteMask(int status)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "allHilites";
                    SqlParameter param1 = new SqlParameter("hilite", status);
                    myCommand.Parameters.Add(param1);
                    myCommand.ExecuteNonQuery();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Sets one mask's trap status through sp_SetMaskTrap. Stored procedure parameters are
        /// matched by name, so sending pTrap before pMaskID does not matter.
        /// </summary>
        public void SetTrapMaskID(int maskid, int status)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_SetMaskTrap";
                    SqlParameter param1 = new SqlParameter("pTrap", status);
                    myCommand.Parameters.Add(param1);
                    SqlParameter param2 = new SqlParameter("pMaskID", maskid);
                    myCommand.Parameters.Add(param2);
                    myCommand.ExecuteNonQuery();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Highlight counterpart of SetTrapMaskID, through sp_SetMaskHiLite with pHiLite and
        /// pMaskID.
        /// </summary>
        public void SetHiLiteMaskID(int maskid, int status)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_SetMaskHiLite";
                    SqlParameter param1 = new SqlParameter("pHiLite", status);
                    myCommand.Parameters.Add(param1);
                    SqlParameter param2 = new SqlParameter("pMaskID", maskid);
                    myCommand.Parameters.Add(param2);
                    myCommand.ExecuteNonQuery();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Sends status as the On parameter of setRelativeTime. The int is passed unchanged, so the
        /// procedure decides what values other than 0 and 1 do.
        /// </summary>
        public void SetRelativeTime(int status)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "setRelativeTime";
                    SqlParameter param1 = new SqlParameter("On", status);
                    myCommand.Parameters.Add(param1);
                    myCommand.ExecuteNonQuery();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Sends status as the On parameter of setMSAddressHexFormat, with the same pass-through
        /// behaviour as SetRelativeTime.
        /// </summary>
        public void SetMsAddressHexFormat(int status)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "setMSAddressHexFormat";
                    SqlParameter param1 = new SqlParameter("On", status);
                    myCommand.Parameters.Add(param1);
                    myCommand.ExecuteNonQuery();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Reads intValue of the msaddresshexformat variable. The (int) cast needs a SQL int
        /// column, and the result is widened to double for the return type, so 1 comes back as 1.0
        /// and any failure as 0.
        /// </summary>
        public double GetMsAddressHexFormat()
        {
            int value = 0;

            try
            {
                string sqlCommand = "SELECT intValue FROM sessionVariables WHERE varName = 'msaddresshexformat'";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    value = (int)myCommand.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return (value);
        }

        /// <summary>
        /// Removes every row of RcvdSquitters with TRUNCATE TABLE; there is no way to keep some
        /// rows. TruncateRcvdTables clears data through sp_CleanReceiverTables instead.
        /// </summary>
        public void TruncateRcvdTable()
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    string sCommand = "TRUNCATE TABLE RcvdSquitters";
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand(sCommand, cnn);
                    myCommand.ExecuteNonQuery();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Removes every row of UAT_receiver, the table that AddRcvdUAT appends to through its
        /// procedure.
        /// </summary>
        public void TruncateUATRcvdTable()
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    string sCommand = "TRUNCATE TABLE UAT_receiver";
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand(sCommand, cnn);
                    myCommand.ExecuteNonQuery();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Leaves the choice of tables and how they are cleared to sp_CleanReceiverTables. Compare
        /// the single-table TRUNCATE methods around it.
        /// </summary>
        public void TruncateRcvdTables()
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand() { Connection = cnn, CommandType = CommandType.StoredProcedure };
                    myCommand.CommandText = "sp_CleanReceiverTables";
                    myCommand.ExecuteNonQuery();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Removes every row of ATE_rcvd with TRUNCATE TABLE. Failures are swallowed like
        /// everywhere else.
        /// </summary>
        public void TruncateAteLinesTable()
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    string sCommand = "TRUNCATE TABLE ATE_rcvd";
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand(sCommand, cnn);
                    myCommand.ExecuteNonQuery();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Fills the named table of dset with binMask rows whose type is in lmode, joined to their
        /// filter group and ordered by the hex Frame and then by type. Fill appends to an existing
        /// table of that name rather than replacing it. So calling twice without clearing
        /// duplicates the rows, unless that table has a primary key.
        /// </summary>
        public void GetCollectionMaskByMode(bool isffs, byte[] lmode, DataSet dset, string stable, string strExpr)
        {
            try
            {
                string nlmode = "(";

                for (int i = 0; i < lmode.Length; i++)
                {
                    nlmode = nlmode + lmode[i] + ",";
                }
                nlmode = nlmode.Substring(0, nlmode.Length - 1) + ")";

                if (!isffs)
                {
                    // Without isffs, masks in groups flagged IsFFS are left out, matching the
                    // filter in GetFilterGroupsCollection.
                    nlmode += " AND ( filterGroups.IsFFS = 0)";
                }

                // strExpr is appended word for word after the type list, so it must begin with its
                // own space and connective, such as " AND ...". An empty string adds nothing.
                nlmode += strExpr;

                // Example: lmode {0}, isffs false and an empty strExpr give "WHERE type IN (0) AND
                // ( filterGroups.IsFFS = 0) order by Frame, type". An empty lmode turns the list
                // into ")" and the query fails.
                string sql_cmd = "SELECT  binMask.maskId, binMask.MaskName, binMask.pattern, dbo.util_varbinToHexstr(binMask.pattern, binMask.length) AS Frame, binMask.length, binMask.type" +
                                " FROM binMask INNER JOIN filterGroups ON binMask.filterGroup = filterGroups.GroupId WHERE type IN " + nlmode +
                                " order by Frame, type";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sql_cmd, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(dset, stable);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Uses the same join, columns and ordering as GetCollectionMaskByMode but selects by
        /// defaulttplffs = 17 instead of a type list. The isffs exclusion and the appending Fill
        /// behave the same way.
        /// </summary>
        public void GetCollectionADSBMask(bool isffs, DataSet dset, string stable)
        {
            try
            {
                //query WHERE defaulttplffs = 17
                string strQuery = "(defaulttplffs = 17)";

                if (!isffs)
                {
                    strQuery += " AND ( filterGroups.IsFFS = 0)";
                }

                string sql_cmd = "SELECT  binMask.maskId, binMask.MaskName, binMask.pattern, dbo.util_varbinToHexstr(binMask.pattern, binMask.length) AS Frame, binMask.length, binMask.type" +
                                " FROM binMask INNER JOIN filterGroups ON binMask.filterGroup = filterGroups.GroupId WHERE " + strQuery +
                                " order by Frame, type";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sql_cmd, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(dset, stable);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }


        /// <summary>
        /// Fills dset[stable] with binMask rows of the given types, including registernumber. There
        /// is no filter group join, so no IsFFS rule applies. An empty lmode fails the same way as
        /// in GetCollectionBDSMaskByRegister.
        /// </summary>
        public void GetCollectionBDSMask(byte[] lmode, DataSet dset, string stable)
        {
            try
            {
                string nlmode = "(";

                for (int i = 0; i < lmode.Length; i++)
                {
                    nlmode = nlmode + lmode[i] + ",";
                }
                nlmode = nlmode.Substring(0, nlmode.Length - 1) + ")";

                string sql_cmd = "SELECT maskId, MaskName, pattern, dbo.util_varbinToHexstr(pattern, length) AS Frame, " +
                                    "length, type, registernumber FROM binMask WHERE type IN " + nlmode;

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sql_cmd, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(dset, stable);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Returns the same rows as GetCollectionBDSMask in a new DataTable instead of filling a
        /// DataSet, so repeated calls never accumulate rows.
        /// </summary>
        public DataTable GetDataTableBDSMask(byte[] lmode)
        {
            DataTable dset = new DataTable();
            try
            {
                string nlmode = "(";

                for (int i = 0; i < lmode.Length; i++)
                {
                    nlmode = nlmode + lmode[i] + ",";
                }
                nlmode = nlmode.Substring(0, nlmode.Length - 1) + ")";

                string sql_cmd = "SELECT maskId, MaskName, pattern, dbo.util_varbinToHexstr(pattern, length) AS Frame, " +
                                    "length, type, registernumber FROM binMask WHERE type IN " + nlmode;

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sql_cmd, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(dset);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return dset;
        }

        /// <summary>
        /// Fills dset[stable] with masks whose name contains "coordination". The % on both sides
        /// make it a substring match anywhere in MaskName, and whether case matters depends on the
        /// column's collation.
        /// </summary>
        public void GetCollectionCoordinationsMask(DataSet dset, string stable)
        {
            try
            {
                string sstr = "coordination";

                string sql_cmd = "SELECT maskId, MaskName, pattern, dbo.util_varbinToHexstr(pattern, length) AS Frame" +
                                    ", length, type FROM binMask WHERE MaskName LIKE " + "'%" + sstr + "%'";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sql_cmd, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(dset, stable);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Same query as GetCollectionCoordinationsMask, returned as a new table instead of being
        /// appended into a DataSet.
        /// </summary>
        public DataTable GetDataTableCoordinationsMask()
        {
            DataTable dset = new DataTable();

            try
            {
                string sstr = "coordination";

                string sql_cmd = "SELECT maskId, MaskName, pattern, dbo.util_varbinToHexstr(pattern, length) AS Frame" +
                                    ", length, type FROM binMask WHERE MaskName LIKE " + "'%" + sstr + "%'";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sql_cmd, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(dset);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return dset;
        }

        /// <summary>
        /// Fills dset[stable] with masks whose name contains "UF16 Broadcast", spaces included, as
        /// a substring match.
        /// </summary>
        public void GetCollectionBroadCastsMask(DataSet dset, string stable)
        {
            try
            {
                string sstr = "UF16 Broadcast";

                string sql_cmd = "SELECT maskId, MaskName, pattern, dbo.util_varbinToHexstr(pattern, length) AS Frame" +
                                    ", length, type FROM binMask WHERE MaskName LIKE " + "'%" + sstr + "%'";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sql_cmd, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(dset, stable);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Table-returning form of GetCollectionBroadCastsMask, with the same LIKE pattern.
        /// </summary>
        public DataTable GetDataTableBroadcastsMask()
        {
            DataTable dset = new DataTable();

            try
            {
                string sstr = "UF16 Broadcast";

                string sql_cmd = "SELECT maskId, MaskName, pattern, dbo.util_varbinToHexstr(pattern, length) AS Frame" +
                                    ", length, type FROM binMask WHERE MaskName LIKE " + "'%" + sstr + "%'";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sql_cmd, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(dset);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return dset;

        }

        /// <summary>
        /// Returns masks whose name contains "df16 reply"; the pattern text is shared with
        /// GetCollectionDF16RepliesMask.
        /// </summary>
        public DataTable GetDataTableDF16Mask()
        {
            DataTable dset = new DataTable();

            try
            {
                string sstr = "df16 reply";

                string sql_cmd = "SELECT maskId, MaskName, pattern, dbo.util_varbinToHexstr(pattern, length) AS Frame" +
                                    ", length, type FROM binMask WHERE MaskName LIKE " + "'%" + sstr + "%'";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sql_cmd, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(dset);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return dset;

        }

        /// <summary>
        /// Appends the "df16 reply" masks into dset[stable]; call it twice on the same table and
        /// the rows repeat.
        /// </summary>
        public void GetCollectionDF16RepliesMask(DataSet dset, string stable)
        {
            try
            {
                string sstr = "df16 reply";

                string sql_cmd = "SELECT maskId, MaskName, pattern, dbo.util_varbinToHexstr(pattern, length) AS Frame" +
                                    ", length, type FROM binMask WHERE MaskName LIKE " + "'%" + sstr + "%'";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sql_cmd, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(dset, stable);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Returns masks whose name contains "uf0" anywhere, so a longer name that merely includes
        /// those three letters, such as one containing "uf05", matches too.
        /// </summary>
        public DataTable GetDataTableUF0Mask()
        {
            DataTable dset = new DataTable();

            try
            {
                string sstr = "uf0";

                string sql_cmd = "SELECT maskId, MaskName, pattern, dbo.util_varbinToHexstr(pattern, length) AS Frame" +
                                    ", length, type FROM binMask WHERE MaskName LIKE " + "'%" + sstr + "%'";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sql_cmd, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(dset);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return dset;

        }

        /// <summary>
        /// DataSet-filling form of GetDataTableUF0Mask, with the same substring match.
        /// </summary>
        public void GetCollectionUF0Mask(DataSet dset, string stable)
        {
            try
            {
                string sstr = "uf0";

                string sql_cmd = "SELECT maskId, MaskName, pattern, dbo.util_varbinToHexstr(pattern, length) AS Frame" +
                                    ", length, type FROM binMask WHERE MaskName LIKE " + "'%" + sstr + "%'";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sql_cmd, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(dset, stable);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }


        /// <summary>
        /// Fills dset[stable] with masks whose name contains "UF20 Ground Station".
        /// </summary>
        public void GetCollectionGndStationMask(DataSet dset, string stable)
        {
            try
            {
                string sstr = "UF20 Ground Station";

                string sql_cmd = "SELECT maskId, MaskName, pattern, dbo.util_varbinToHexstr(pattern, length) AS Frame" +
                                    ", length, type FROM binMask WHERE MaskName LIKE " + "'%" + sstr + "%'";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sql_cmd, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(dset, stable);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Creates the shared connection on first use and reopens it when closed. Any other state,
        /// such as open or broken, is left alone, so a broken connection stays broken. The
        /// connection string is captured only at creation. Unlike the other methods, exceptions
        /// from Open are not caught and reach the caller.
        /// </summary>
        public void OpenConnection()
        {

            if (cnn == null)
            {
                cnn = new SqlConnection(Connectionstring);
                cnn.Open();
            }
            else if (cnn.State == ConnectionState.Closed)
            {
                cnn.Open();
            }
        }

        /// <summary>
        /// Closes the shared connection without disposing or clearing it, so a later OpenConnection
        /// reopens the same object with its original string. Calling it before any OpenConnection
        /// does nothing.
        /// </summary>
        public void CloseConnection()
        {
            if (null != cnn && cnn.State == ConnectionState.Open)
                cnn.Close();
        }

        /// <summary>
        /// Appends one raw received frame through sp_appendToRcvdSquitters, sending the bytes as
        /// msgData. Each call opens and closes its own connection.
        /// </summary>
        public void AddRcvdSquitter(byte[] rawdata)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_appendToRcvdSquitters";
                    SqlParameter param1 = new SqlParameter("msgData", rawdata);
                    myCommand.Parameters.Add(param1);
                    myCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Appends one raw UAT frame through sp_appendToUAT_receiver. TruncateUATRcvdTable clears
        /// the UAT_receiver table.
        /// </summary>
        public void AddRcvdUAT(byte[] rawdata)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_appendToUAT_receiver";
                    SqlParameter param1 = new SqlParameter("msgData", rawdata);
                    myCommand.Parameters.Add(param1);
                    myCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Inserts one raw ATE frame through sp_ATELinesInsertData as pRawData.
        /// TruncateAteLinesTable clears ATE_rcvd.
        /// </summary>
        public void AddATEFrame(byte[] rawdata)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_ATELinesInsertData";
                    SqlParameter param1 = new SqlParameter("pRawData", rawdata);
                    myCommand.Parameters.Add(param1);
                    myCommand.ExecuteNonQuery();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Runs getLastRcvdATELines with update sent as 1 or 0. Rows are copied into six string
        /// columns named Mode, AA, WS, Quad, Ant and tStamp, matched by position; a row with more
        /// than six fields throws and ends the read.
        /// </summary>
        public DataTable GetLastATELines(bool update)
        {
            DataTable DataValues = new DataTable();

            try
            {
                DataValues.Columns.Add("Mode");
                DataValues.Columns.Add("AA");
                DataValues.Columns.Add("WS");
                DataValues.Columns.Add("Quad");
                DataValues.Columns.Add("Ant");
                DataValues.Columns.Add("tStamp");


                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand()
                    {
                        Connection = cnn,
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "getLastRcvdATELines"
                    };

                    SqlParameter param1 = new SqlParameter("update", (update ? 1 : 0));
                    myCommand.Parameters.Add(param1);

                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        string[] fields = new string[myReader.FieldCount];
                        for (int i = 0; i < myReader.FieldCount; i++)
                        {
                            fields[i] = myReader[i].ToString();

                        }
                        DataValues.Rows.Add(fields);
                    }

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Calls getLastATEFrames with cnt and asc taken from count and sort, using the same
        /// six-column positional copy as GetLastATELines.
        /// </summary>
        public DataTable GetLastATEFrames(int count, int sort)
        {
            DataTable DataValues = new DataTable();

            try
            {
                DataValues.Columns.Add("Mode");
                DataValues.Columns.Add("AA");
                DataValues.Columns.Add("WS");
                DataValues.Columns.Add("Quad");
                DataValues.Columns.Add("Ant");
                DataValues.Columns.Add("tStamp");


                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand()
                    {
                        Connection = cnn,
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "getLastATEFrames"
                    };

                    SqlParameter param2 = new SqlParameter("cnt", count);
                    myCommand.Parameters.Add(param2);

                    SqlParameter param3 = new SqlParameter("asc", sort);
                    myCommand.Parameters.Add(param3);

                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        string[] fields = new string[myReader.FieldCount];
                        for (int i = 0; i < myReader.FieldCount; i++)
                        {
                            fields[i] = myReader[i].ToString();

                        }
                        DataValues.Rows.Add(fields);
                    }

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Lists each distinct Mode, Ant, WS and Quad combination in ATE_ContRaw once, the most
        /// recently seen first, because the rows are ordered by the latest tStamp in each group.
        /// TOP (100) PERCENT keeps every group.
        /// </summary>
        public DataTable GetWSGroup()
        {
            DataTable DataValues = new DataTable();

            try
            {
                string sqlCommand = "SELECT TOP (100) PERCENT Mode, Ant, WS, Quad FROM dbo.ATE_ContRaw " +
                    "GROUP BY Mode, Ant, WS, Quad ORDER BY MAX(tStamp) DESC";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(DataValues);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Writes every row of a decoded-field table back through sp_UpdateDecodedField, reusing
        /// one command whose four parameter values change per row. The table needs the
        /// seventeen-column layout of GetMaskIDFieldsCollection. There is no transaction: if row 5
        /// fails to convert, rows 0 to 4 stay written and the rest are skipped.
        /// </summary>
        public void UpdateDecodedFields(System.Data.DataTable dt)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    int ifieldId;
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_UpdateDecodedField";
                    // The parameters are added once with no value. Only their Value changes inside
                    // the loop, so each ExecuteNonQuery sends the current row.
                    SqlParameter param1 = new SqlParameter();
                    param1.ParameterName = "pFieldID";
                    myCommand.Parameters.Add(param1);

                    SqlParameter param2 = new SqlParameter();
                    param2.ParameterName = "pValue";
                    myCommand.Parameters.Add(param2);

                    SqlParameter param3 = new SqlParameter();
                    param3.ParameterName = "pValueInvalid";
                    myCommand.Parameters.Add(param3);

                    SqlParameter param4 = new SqlParameter();
                    param4.ParameterName = "pDescription";
                    myCommand.Parameters.Add(param4);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // The id must be integer text; an empty or non-numeric FieldID throws
                        // FormatException and stops the loop at this row.
                        ifieldId = Convert.ToInt32(dt.Rows[i][0].ToString());
                        param1.Value = ifieldId;
                        param2.Value = (dt.Rows[i][2].ToString().Length > 1) ? dt.Rows[i][2].ToString().Trim() : dt.Rows[i][2].ToString();
                        // Convert.ToBoolean accepts "True" or "False" in any case and turns it
                        // into 1 or 0. Other text, such as "1" or an empty string, throws and
                        // stops the loop.
                        param3.Value = Convert.ToByte(Convert.ToBoolean(dt.Rows[i][16]));
                        // A Note of zero or one character is sent as empty, while longer text is
                        // trimmed. So "x" is cleared, unlike the value column, which keeps single
                        // characters.
                        param4.Value = (dt.Rows[i][8].ToString().Length > 1) ? dt.Rows[i][8].ToString().Trim() : "";
                        myCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Sends one field's value as invariant-culture text through sp_UpdateDecodedField, with no
        /// invalid flag or description. So 1234.5 is sent as "1234.5" in any locale.
        /// </summary>
        public void UpdateDecodedField(int ifieldID, double dValue, double lsb)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_UpdateDecodedField";
                    SqlParameter param1 = new SqlParameter();
                    param1.ParameterName = "pFieldID";
                    myCommand.Parameters.Add(param1);

                    SqlParameter param2 = new SqlParameter();
                    param2.ParameterName = "pValue";
                    myCommand.Parameters.Add(param2);

                    param1.Value = ifieldID;
                    param2.Value = (dValue.ToString(CultureInfo.InvariantCulture).Length > 1) ? dValue.ToString(CultureInfo.InvariantCulture).Trim() : dValue.ToString(CultureInfo.InvariantCulture);
                    myCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Updates a decoded DF field, addressed by variable name, through sp_UpdateDecodedDFField,
        /// sending pname and iValue as pVarName and pValue.
        /// </summary>
        public void UpdateDecodedNameField(string pname, int iValue)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_UpdateDecodedDFField";
                    SqlParameter param1 = new SqlParameter();
                    param1.ParameterName = "pVarName";
                    myCommand.Parameters.Add(param1);

                    SqlParameter param2 = new SqlParameter();
                    param2.ParameterName = "pValue";
                    myCommand.Parameters.Add(param2);

                    param1.Value = pname;
                    param2.Value = iValue;
                    myCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Same value formatting as UpdateDecodedField, but the field is chosen by its start bit
        /// through sp_UpdateDecodedFieldByStartBit.
        /// </summary>
        public void UpdateDecodedFieldByStartBit(int startbit, double dValue)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_UpdateDecodedFieldByStartBit";
                    SqlParameter param1 = new SqlParameter();
                    param1.ParameterName = "pStartBit";
                    myCommand.Parameters.Add(param1);

                    SqlParameter param2 = new SqlParameter();
                    param2.ParameterName = "pValue";
                    myCommand.Parameters.Add(param2);

                    param1.Value = startbit;
                    param2.Value = (dValue.ToString(CultureInfo.InvariantCulture).Length > 1) ? dValue.ToString(CultureInfo.InvariantCulture).Trim() : dValue.ToString(CultureInfo.InvariantCulture);
                    myCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Writes a decoded-field table like UpdateDecodedFields but without the description, and
        /// blanks a row's value in two cases. The first is when tempDecodedFields already holds the
        /// same fieldId and decodedValue; the second is when an earlier row in this call kept its
        /// value. For rows A (new), B (new) and C (present), the writes are A's value, "" and "".
        /// </summary>
        public void UpdateModeCReplyDecodedFields(System.Data.DataTable dt)
        {

            int ifieldId;
            System.Data.DataTable dtCount = new System.Data.DataTable();
            string sqlCmd = "";
            // blnRed becomes true at the first row that passes the duplicate check and stays true
            // for the rest of the call. So at most one row per call keeps its value.
            bool blnRed = false;

            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_UpdateDecodedField";
                    SqlParameter param1 = new SqlParameter();
                    param1.ParameterName = "pFieldID";
                    myCommand.Parameters.Add(param1);

                    SqlParameter param2 = new SqlParameter();
                    param2.ParameterName = "pValue";
                    myCommand.Parameters.Add(param2);

                    SqlParameter param3 = new SqlParameter();
                    param3.ParameterName = "pValueInvalid";
                    myCommand.Parameters.Add(param3);

                    SqlCommand myCmd;
                    SqlDataAdapter DataAdapter = new SqlDataAdapter();

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        ifieldId = Convert.ToInt32(dt.Rows[i][0].ToString());
                        param1.Value = ifieldId;
                        param2.Value = (dt.Rows[i][2].ToString().Length > 1) ? dt.Rows[i][2].ToString().Trim() : dt.Rows[i][2].ToString();
                        param3.Value = Convert.ToByte(Convert.ToBoolean(dt.Rows[i][16]));

                        //alert for shared value
                        dtCount.Clear();
                        // dtCount was cleared just before this so that its row count reflects only
                        // this row's lookup. Clear drops the rows but keeps the schema from the
                        // first Fill.
                        sqlCmd = "Select * From tempDecodedFields Where fieldId  = @fieldId and decodedValue  = @decodedValue";

                        myCmd = new SqlCommand(sqlCmd, cnn);
                        myCmd.Parameters.Add(new SqlParameter("@fieldId", param1.Value));
                        myCmd.Parameters.Add(new SqlParameter("@decodedValue", param2.Value));

                        DataAdapter.SelectCommand = myCmd;
                        DataAdapter.Fill(dtCount);

                        // Each lookup runs before this row's update is sent, so it sees any writes
                        // made for earlier rows in the same call.
                        if (dtCount.Rows.Count > 0)
                        {
                            param2.Value = "";
                        }
                        else
                        {
                            if (blnRed == true)
                            {
                                param2.Value = "";
                            }
                            blnRed = true;
                        }

                        myCommand.ExecuteNonQuery();
                    }




                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Returns every value of every row from sp_GetEncodingFrame, flattened into one list row
        /// by row and column by column: two rows of three columns give six items. NULLs arrive as
        /// DBNull.Value, and a failure midway keeps the items already added.
        /// </summary>
        public System.Collections.ArrayList GetEncodingFrame(int maskid)
        {
            SqlDataReader myReader2 = null;
            System.Collections.ArrayList lframe = new System.Collections.ArrayList();

            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_GetEncodingFrame";
                    SqlParameter param1 = new SqlParameter("pMaskID", maskid);
                    myCommand.Parameters.Add(param1);
                    myReader2 = myCommand.ExecuteReader();

                    while (myReader2.Read())
                    {
                        for (int i = 0; i < myReader2.FieldCount; i++)
                        {
                            lframe.Add(myReader2[i]);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return lframe;

        }

        /// <summary>
        /// Returns binMask rows whose defaulttplffs equals df, with Frame as the hex rendering of
        /// pattern. GetDefaultBDSRegisters runs the identical query.
        /// </summary>
        public DataTable GetDefaultSquitters(int df)
        {
            DataTable dset = new DataTable();

            try
            {
                string sql_cmd = "SELECT maskId, MaskName, pattern, dbo.util_varbinToHexstr(pattern, length) AS Frame" +
                                    ", length, type FROM binMask WHERE defaulttplffs = " + df;

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sql_cmd, cnn);

                    SqlDataAdapter adap = new SqlDataAdapter();
                    adap.SelectCommand = myCommand;
                    adap.Fill(dset);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return dset;
        }

        /// <summary>
        /// Returns the binMask rows of one filter group, with the same column set as
        /// GetDefaultSquitters.
        /// </summary>
        public DataTable GetDefaultPattern(int group)
        {
            DataTable dset = new DataTable();

            try
            {
                string sql_cmd = "SELECT maskId, MaskName, pattern, dbo.util_varbinToHexstr(pattern, length) AS Frame" +
                                    ", length, type FROM binMask WHERE filterGroup = " + group;

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sql_cmd, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(dset);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return dset;
        }


        /// <summary>
        /// Same text and result as GetDefaultSquitters for the same df.
        /// </summary>
        public DataTable GetDefaultBDSRegisters(int df)
        {
            DataTable dset = new DataTable();

            try
            {
                string sql_cmd = "SELECT maskId, MaskName, pattern, dbo.util_varbinToHexstr(pattern, length) AS Frame" +
                                    ", length, type FROM binMask WHERE defaulttplffs = " + df;

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sql_cmd, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(dset);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return dset;
        }

        /// <summary>
        /// Returns the binMask row with this maskId, or an empty table when there is none; the
        /// table keeps its columns either way.
        /// </summary>
        public DataTable GetSquitterByMaskID(int id)
        {
            DataTable dset = new DataTable();

            try
            {
                string sql_cmd = "SELECT maskId, MaskName, pattern, dbo.util_varbinToHexstr(pattern, length) AS Frame" +
                                    ", length, type FROM binMask WHERE maskId = " + id;

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sql_cmd, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(dset);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return dset;
        }

        /// <summary>
        /// Reads the table function getIntRplCnts. Concatenating a byte writes its decimal value,
        /// so 7 becomes "getIntRplCnts(7)".
        /// </summary>
        public DataTable GetIntRplCnts(byte value)
        {
            DataTable DataValues = new DataTable();

            try
            {
                string sqlCommand = "Select * From dbo.getIntRplCnts(" + value + ")";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(DataValues);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Reads the scalar function getReplyContent as text. A NULL result comes back as DBNull
        /// and gives an empty string, the same as a failure.
        /// </summary>
        public string GetReplyContent()
        {
            string content = "";

            try
            {
                string sqlCommand = "SELECT dbo.getReplyContent()";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    content = myCommand.ExecuteScalar().ToString();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return content;
        }

        /// <summary>
        /// Asks decodeAltitude_UI to turn an altitude code into display text. A NULL result or a
        /// failure gives an empty string.
        /// </summary>
        public string GetDecodeAltitude(int value)
        {
            string strAlt = "";

            try
            {
                string sqlCommand = "SELECT dbo.decodeAltitude_UI(" + value.ToString() + ")";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    strAlt = myCommand.ExecuteScalar().ToString();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return strAlt;
        }

        /// <summary>
        /// Encodes an altitude with encodeAltitude(value, state). The (int) cast needs an int
        /// result; any other type, or NULL, throws and gives 0.
        /// </summary>
        public int GetEncodeAltitude(int value, int state)
        {
            int iAlt = 0;

            try
            {
                string sqlCommand = "SELECT dbo.encodeAltitude(" + value.ToString() + "," + state.ToString() + ")";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    iAlt = (int)myCommand.ExecuteScalar();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return iAlt;
        }

        /// <summary>
        /// Encodes value with encodeVerticalRate, always passing 25 as the second argument. The
        /// cast needs an int result, otherwise 0 is returned.
        /// </summary>
        public int GetEncodeDBA(int value)
        {
            int rvc = 0;

            try
            {
                string sqlCommand = "SELECT dbo.encodeVerticalRate(" + value.ToString() + ", 25)";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    rvc = (int)myCommand.ExecuteScalar();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return rvc;
        }

        /// <summary>
        /// Encodes value with encodeACode; a non-int or NULL result gives 0.
        /// </summary>
        public int GetACEncode(int value)
        {
            int ivalue = 0;

            try
            {
                string sqlCommand = "SELECT dbo.encodeACode(" + value.ToString() + ")";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    ivalue = (int)myCommand.ExecuteScalar();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return ivalue;
        }

        /// <summary>
        /// Decodes an identity value with decodeIdent4096(value, nbits) and returns the text. A
        /// NULL or a failure gives an empty string.
        /// </summary>
        public string GetModeACode(int value, int nbits)
        {
            string strvalue = "";

            try
            {
                string sqlCommand = "SELECT dbo.decodeIdent4096(" + value.ToString() + "," + nbits.ToString() + ")";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    strvalue = myCommand.ExecuteScalar().ToString();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return strvalue;
        }

        /// <summary>
        /// Encodes a code with encodeIdent4096, sending value as a quoted octal string and bitCnt
        /// as a number. A non-int result gives 0.
        /// </summary>
        public int SetModeACode(int value, int bitCnt)
        {
            int ivalue = 0;

            try
            {
                // The value is written as octal digits padded to at least four: 8 becomes "0010"
                // and 4095 becomes "7777". PadLeft never truncates, so 4096 gives "10000", and a
                // negative number gives its 11-digit two's complement octal form.
                string sqlCommand = "SELECT dbo.encodeIdent4096('" + Convert.ToString(value, 8).PadLeft(4,'0') +
                    "'," + bitCnt.ToString() + ")";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    ivalue = (int)myCommand.ExecuteScalar();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return ivalue;
        }

        /// <summary>
        /// Reads the scalar function getReplyDelay for one byte, written as its decimal value. A
        /// non-int or NULL result gives 0.
        /// </summary>
        public int GetReplyDelay(byte value)
        {
            int intvalue= 0;

            try
            {
               

                    string sqlCommand = "SELECT dbo.getReplyDelay(" + value + ")";

                    using (SqlConnection cnn = new SqlConnection(Connectionstring))
                    {

                        cnn.Open();

                        SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                        intvalue = (int)myCommand.ExecuteScalar();
                    }

            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return intvalue;
        }

        /// <summary>
        /// Jitter counterpart of GetReplyDelay, reading getReplyJitter with the same byte
        /// formatting and int cast.
        /// </summary>
        public int GetReplyJitter(byte value)
        {
            int intvalue = 0;

            try
            {

                string sqlCommand = "SELECT dbo.getReplyJitter(" + value + ")";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    intvalue = (int)myCommand.ExecuteScalar();
                }

            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return intvalue;
        }

        /// <summary>
        /// Runs getReplyDelayDblInt with two inputs and reads three int outputs. All three outputs
        /// being zero is treated as failure (false) with the zeros kept, while an exception sets
        /// all three to -1 and returns false. The public overload combines two of these calls.
        /// </summary>
        private bool getReplyDelayDblInt(int IsSecond, int sampleCntPrm, out int rplDelay, out int rplJitter, out int rplJitterMax)
        {
            bool ret = true;

            try
            {

                using (SqlConnection myConnection = new SqlConnection(Connectionstring))
                using (SqlCommand myCommand = new SqlCommand("dbo.getReplyDelayDblInt", myConnection))
                {
                    myCommand.CommandType = CommandType.StoredProcedure;

                    // @IsSecond
                    System.Data.SqlClient.SqlParameter paramIsSecond =
                        new System.Data.SqlClient.SqlParameter("@IsSecond", System.Data.SqlDbType.Int);
                    paramIsSecond.Value = IsSecond;
                    paramIsSecond.Direction = System.Data.ParameterDirection.Input;
                    myCommand.Parameters.Add(paramIsSecond);

                    // @sampleCntPrm
                    System.Data.SqlClient.SqlParameter paramSampleCntPrm =
                        new System.Data.SqlClient.SqlParameter("@sampleCntPrm", System.Data.SqlDbType.Int);
                    paramSampleCntPrm.Value = sampleCntPrm;
                    paramSampleCntPrm.Direction = System.Data.ParameterDirection.Input;
                    myCommand.Parameters.Add(paramSampleCntPrm);

                    // @rplDelay OUTPUT
                    System.Data.SqlClient.SqlParameter paramRplDelay =
                        new System.Data.SqlClient.SqlParameter("@rplDelay", System.Data.SqlDbType.Int);
                    paramRplDelay.Direction = System.Data.ParameterDirection.Output;
                    myCommand.Parameters.Add(paramRplDelay);

                    // @rplJitter OUTPUT
                    System.Data.SqlClient.SqlParameter paramRplJitter =
                        new System.Data.SqlClient.SqlParameter("@rplJitter", System.Data.SqlDbType.Int);
                    paramRplJitter.Direction = System.Data.ParameterDirection.Output;
                    myCommand.Parameters.Add(paramRplJitter);

                    // @rplJitterMax OUTPUT
                    System.Data.SqlClient.SqlParameter paramRplJitterMax =
                        new System.Data.SqlClient.SqlParameter("@rplJitterMax", System.Data.SqlDbType.Int);
                    paramRplJitterMax.Direction = System.Data.ParameterDirection.Output;
                    myCommand.Parameters.Add(paramRplJitterMax);

                    // open connection, execute SQL
                    myConnection.Open();
                    // Output values are filled in by ExecuteNonQuery and stay on the parameter
                    // objects after Close, so reading them below works. A NULL output is DBNull,
                    // and its (int) cast throws into the catch.
                    myCommand.ExecuteNonQuery();
                    myConnection.Close();

                    // get the output values returned as 'Out' parameters
                    rplDelay = (int)paramRplDelay.Value;
                    rplJitter = (int)paramRplJitter.Value;
                    rplJitterMax = (int)paramRplJitterMax.Value;

                    // overflow 28-bit limited - fail case 
                    if (rplDelay == 0 && rplJitter == 0 && rplJitterMax == 0)
                    {
                        ret = false; // value provokes overflow - unable to decode
                    }

                }//using
            }//try
            catch (Exception ex)
            {
                // The -1 values tell an exception apart from the all-zero outputs, which also
                // return false.
                string error = ex.Message;
                rplDelay = -1;
                rplJitter = -1;
                rplJitterMax = -1;
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Public entry point: estimates delay and jitter when the reply-delay count (RD) and
        /// jitter count (JT) differ. Near-equal counts make one call. Otherwise the larger count is
        /// split into two calls, and their results are merged so that the larger measurement is
        /// averaged over its full count.
        /// </summary>
        public bool getReplyDelayDblInt(int IsSecond,
                                        int sampleCntPrmRD, int sampleCntPrmJT,
                                        out int rplDelay, out int rplJitter, out int rplJitterMax)
        {


            // Counts within 4 of each other are treated as equal and only sampleCntPrmRD is sent:
            // RD 100 and JT 97 make one call with 100, and JT is not used.
            if (System.Math.Abs(sampleCntPrmRD - sampleCntPrmJT) < 5)
            {
                return getReplyDelayDblInt(IsSecond, sampleCntPrmRD,
                                                   out rplDelay, out rplJitter, out rplJitterMax);
            }
            else
            {
                int sampleCntPrm1;
                int sampleCntPrm2;

                // The larger count is split into the difference and the smaller count, so the two
                // calls add up to the larger total: RD 100 and JT 40 give calls with 60 and 40.
                if (sampleCntPrmRD > sampleCntPrmJT)
                {
                    sampleCntPrm1 = sampleCntPrmRD - sampleCntPrmJT;
                    sampleCntPrm2 = sampleCntPrmJT;
                }
                else
                {
                    sampleCntPrm2 = sampleCntPrmRD;
                    sampleCntPrm1 = sampleCntPrmJT - sampleCntPrmRD;
                }


                int L_rplDelay = -1;
                int L_rplJitter = -1;
                int L_rplDelayLong = -1;
                int L_rplJitterLong = -1;
                int L_rplJitterMax = -1;
                int L_rplJitterMaxLong = -1;

                bool retL = getReplyDelayDblInt(IsSecond, sampleCntPrm1,
                                               out L_rplDelay, out L_rplJitter, out L_rplJitterMax);

                if (retL)
                {
                    // retL is overwritten by the second call, so the returned flag reflects only
                    // that call. The outputs below are still computed from whatever it produced,
                    // including -1 values after an exception.
                    retL = getReplyDelayDblInt(IsSecond, sampleCntPrm2,
                                               out L_rplDelayLong, out L_rplJitterLong, out L_rplJitterMaxLong);

                    if (sampleCntPrmRD > sampleCntPrmJT)
                    {
                        // Weighted average over the RD total, truncated by integer division:
                        // delays 10 (60 samples) and 13 (40 samples) give (600 + 520) / 100 = 11.
                        // Both jitter values come from the smaller-count call alone.
                        rplDelay = (L_rplDelay * sampleCntPrm1 + L_rplDelayLong * sampleCntPrm2) / (sampleCntPrm1 + sampleCntPrm2);
                        rplJitter = L_rplJitterLong;
                        rplJitterMax = L_rplJitterMaxLong;
                    }
                    else
                    {
                        rplDelay = L_rplDelayLong;
                        // When JT is larger the roles swap. The delay comes from the call with the
                        // RD count, the jitter is averaged over the JT total, and rplJitterMax is
                        // the larger of the two calls' maxima.
                        rplJitter = (L_rplJitter * sampleCntPrm1 + L_rplJitterLong * sampleCntPrm2) / (sampleCntPrm1 + sampleCntPrm2);
                        rplJitterMax = L_rplJitterMax > L_rplJitterMaxLong ? L_rplJitterMax : L_rplJitterMaxLong;
                    }
                }
                else
                {
                    // If the first call fails, the second is never made and all outputs are 0, not
                    // the -1 that the failed call itself set.
                    rplDelay = 0;
                    rplJitter = 0;
                    rplJitterMax = 0;
                }

                return retL;
            }
        }




        /// <summary>
        /// Same output-parameter pattern as the private getReplyDelayDblInt, on
        /// getReplyDelay10BitSlot with slot, slotCnt and sampleCnt as inputs. All-zero outputs mean
        /// false, and an exception gives -1s and false.
        /// </summary>
        private bool getReplyDelaySlot(int slot, int slotcnt,
                                        int samplecnt, out int rplDelay, out int rplJitter, out int rplJitterMax)
        {
            bool ret = true;

            try
            {

                using (SqlConnection myConnection = new SqlConnection(Connectionstring))
                using (SqlCommand myCommand = new SqlCommand("dbo.getReplyDelay10BitSlot", myConnection))
                {
                    myCommand.CommandType = CommandType.StoredProcedure;

                    System.Data.SqlClient.SqlParameter paramSlot =
                        new System.Data.SqlClient.SqlParameter("@slot", System.Data.SqlDbType.Int);
                    paramSlot.Value = slot;
                    paramSlot.Direction = System.Data.ParameterDirection.Input;
                    myCommand.Parameters.Add(paramSlot);

                    System.Data.SqlClient.SqlParameter paramSlotCnt =
                        new System.Data.SqlClient.SqlParameter("@slotCnt", System.Data.SqlDbType.Int);
                    paramSlotCnt.Value = slotcnt;
                    paramSlotCnt.Direction = System.Data.ParameterDirection.Input;
                    myCommand.Parameters.Add(paramSlotCnt);

                    System.Data.SqlClient.SqlParameter paramsampleCnt =
                        new System.Data.SqlClient.SqlParameter("@sampleCnt", System.Data.SqlDbType.Int);
                    paramsampleCnt.Value = samplecnt;
                    paramsampleCnt.Direction = System.Data.ParameterDirection.Input;
                    myCommand.Parameters.Add(paramsampleCnt);

                    System.Data.SqlClient.SqlParameter paramRplDelay =
                        new System.Data.SqlClient.SqlParameter("@rplDelay", System.Data.SqlDbType.Int);
                    paramRplDelay.Direction = System.Data.ParameterDirection.Output;
                    myCommand.Parameters.Add(paramRplDelay);

                    System.Data.SqlClient.SqlParameter paramRplJitter =
                        new System.Data.SqlClient.SqlParameter("@rplJitter", System.Data.SqlDbType.Int);
                    paramRplJitter.Direction = System.Data.ParameterDirection.Output;
                    myCommand.Parameters.Add(paramRplJitter);

                    System.Data.SqlClient.SqlParameter paramRplJitterMax =
                        new System.Data.SqlClient.SqlParameter("@rplJitterMax", System.Data.SqlDbType.Int);
                    paramRplJitterMax.Direction = System.Data.ParameterDirection.Output;
                    myCommand.Parameters.Add(paramRplJitterMax);

                    // open connection, execute SQL
                    myConnection.Open();
                    myCommand.ExecuteNonQuery();
                    myConnection.Close();

                    // get the output values
                    rplDelay = (int)paramRplDelay.Value;
                    rplJitter = (int)paramRplJitter.Value;
                    rplJitterMax = (int)paramRplJitterMax.Value;

                    // overflow 28-bit limited - fail case 
                    if (rplDelay == 0 && rplJitter == 0 && rplJitterMax == 0)
                    {
                        ret = false; // value provokes overflow - unable to decode
                    }

                }//using
            }//try
            catch (Exception ex)
            {
                string error = ex.Message;
                rplDelay = -1;
                rplJitter = -1;
                rplJitterMax = -1;
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Mirrors the public getReplyDelayDblInt for one slot: the under-5 shortcut, the split
        /// into difference and smaller count, and the weighted averages are the same.
        /// </summary>
        public bool getReplyDelaySlot(int slot, int slotcnt,
                                      int sampleCntPrmRD, int sampleCntPrmJT,
                                      out int rplDelay, out int rplJitter, out int rplJitterMax)
        {


            if (System.Math.Abs(sampleCntPrmRD - sampleCntPrmJT) < 5)
            {
                return getReplyDelaySlot(slot, slotcnt, sampleCntPrmRD,
                                                   out rplDelay, out rplJitter, out rplJitterMax);
            }
            else
            {
                int sampleCntPrm1;
                int sampleCntPrm2;

                if (sampleCntPrmRD > sampleCntPrmJT)
                {
                    sampleCntPrm1 = sampleCntPrmRD - sampleCntPrmJT;
                    sampleCntPrm2 = sampleCntPrmJT;
                }
                else
                {
                    sampleCntPrm2 = sampleCntPrmRD;
                    sampleCntPrm1 = sampleCntPrmJT - sampleCntPrmRD;
                }

                int L_rplDelay = -1;
                int L_rplJitter = -1;
                int L_rplDelayLong = -1;
                int L_rplJitterLong = -1;
                int L_rplJitterMax = -1;
                int L_rplJitterMaxLong = -1;

                bool retL = getReplyDelaySlot(slot, slotcnt, sampleCntPrm1,
                                               out L_rplDelay, out L_rplJitter, out L_rplJitterMax);

                if (retL)
                {

                    retL = getReplyDelaySlot(slot, slotcnt, sampleCntPrm2,
                                               out L_rplDelayLong, out L_rplJitterLong, out L_rplJitterMaxLong);

                    if (sampleCntPrmRD > sampleCntPrmJT)
                    {
                        rplDelay = (L_rplDelay * sampleCntPrm1 + L_rplDelayLong * sampleCntPrm2) / (sampleCntPrm1 + sampleCntPrm2);
                        rplJitter = L_rplJitterLong;
                        rplJitterMax = L_rplJitterMaxLong;
                        // Only this branch re-checks the combined values; an average that comes
                        // out all zero turns the flag false.
                        if (rplDelay == 0 && rplJitter == 0 && rplJitterMax == 0) //too much
                        {
                            retL = false;
                        }
                    }
                    else
                    {
                        rplDelay = L_rplDelayLong;
                        rplJitter = (L_rplJitter * sampleCntPrm1 + L_rplJitterLong * sampleCntPrm2) / (sampleCntPrm1 + sampleCntPrm2);
                        rplJitterMax = L_rplJitterMax > L_rplJitterMaxLong ? L_rplJitterMax : L_rplJitterMaxLong;
                    }
                }
                else
                {
                    rplDelay = 0;
                    rplJitter = 0;
                    rplJitterMax = 0;
                }


                return retL;
            }
        }

        /// <summary>
        /// Reads the reply for one slot from getReplyData10BitSlot: AA as an int and Data as up to
        /// 14 bytes. Both zero AA and all-zero data count as failure. On an exception AA is 0, Data
        /// is null and the result is false.
        /// </summary>
        public bool getReplyDataSlot(int slot, int slotcnt,
                                     out int AA, out byte[] Data)
        {
            bool ret = true;

            try
            {

                using (SqlConnection myConnection = new SqlConnection(Connectionstring))
                using (SqlCommand myCommand = new SqlCommand("dbo.getReplyData10BitSlot", myConnection))
                {
                    myCommand.CommandType = CommandType.StoredProcedure;

                    // @slot
                    System.Data.SqlClient.SqlParameter paramSlot =
                        new System.Data.SqlClient.SqlParameter("@slot", System.Data.SqlDbType.Int);
                    paramSlot.Value = slot;
                    paramSlot.Direction = System.Data.ParameterDirection.Input;
                    myCommand.Parameters.Add(paramSlot);

                    // @slotcnt
                    System.Data.SqlClient.SqlParameter paramSlotcnt =
                        new System.Data.SqlClient.SqlParameter("@slotcnt", System.Data.SqlDbType.Int);
                    paramSlotcnt.Value = slotcnt;
                    paramSlotcnt.Direction = System.Data.ParameterDirection.Input;
                    myCommand.Parameters.Add(paramSlotcnt);

                    // @AA OUTPUT
                    System.Data.SqlClient.SqlParameter paramAA =
                        new System.Data.SqlClient.SqlParameter("@AA", System.Data.SqlDbType.Int);
                    paramAA.Direction = System.Data.ParameterDirection.Output;
                    myCommand.Parameters.Add(paramAA);

                    // @Data OUTPUT
                    //actual reply data - not null
                    System.Data.SqlClient.SqlParameter paramData =
                        new System.Data.SqlClient.SqlParameter("@Data", System.Data.SqlDbType.Binary);
                    // Variable-length output parameters need a size before execution; 14 bytes is
                    // the space reserved for @Data.
                    paramData.Size = 14;
                    paramData.Direction = System.Data.ParameterDirection.Output;
                    myCommand.Parameters.Add(paramData);

                    // @delay OUTPUT
                    System.Data.SqlClient.SqlParameter paramDelay =
                        new System.Data.SqlClient.SqlParameter("@delay", System.Data.SqlDbType.Int);
                    paramDelay.Direction = System.Data.ParameterDirection.Output;
                    myCommand.Parameters.Add(paramDelay);

                    // open connection, execute SQL
                    myConnection.Open();
                    myCommand.ExecuteNonQuery();
                    myConnection.Close();

                    // get the output values
                    AA = (int)paramAA.Value;
                    // A NULL @Data is DBNull, so this cast throws and the catch reports AA 0, Data
                    // null and false.
                    Data = (byte[])paramData.Value;

                    // overflow 28-bit limited - fail case 
                    int dataSum = 0;
                    // dataSum only tests for all-zero bytes. With at most 14 bytes of 255 it
                    // reaches 3570, well inside int range.
                    foreach (byte bval in Data)
                    {
                        dataSum += bval;
                    }
                    if (AA == 0 && dataSum == 0)
                    {
                        ret = false; // value provokes overflow - unable to decode
                    }
                }//using
            }//try
            catch (Exception ex)
            {
                //actual reply invalid data - to be involved as non valid frame for convenience
                AA = 0;
                Data = null;
                string error = ex.Message;
                ret = false;
            }

            return ret;
        }


        public bool getReplyPercentDblInt(int IsSecond, out double rplPercent)
        {
            bool ret = true;

            try
            {

                using (SqlConnection myConnection = new SqlConnection(Connectionstring))
                using (SqlCommand myCommand = new SqlCommand("dbo.getReplyPercentDblInt", myConnection))
                {
                    myCommand.CommandType = CommandType.StoredProcedure;

                    // @IsSecond
                    System.Data.SqlClient.SqlParameter parampercSecond =
                        new System.Data.SqlClient.SqlParameter("@IsSecond", System.Data.SqlDbType.Int);
                    parampercSecond.Value = IsSecond;
                    parampercSecond.Direction = System.Data.ParameterDirection.Input;
                    myCommand.Parameters.Add(parampercSecond);

                    // @rplPercent OUTPUT
                    System.Data.SqlClient.SqlParameter paramRplPercent =
                        new System.Data.SqlClient.SqlParameter("@rplPercent", System.Data.SqlDbType.Float);
                    paramRplPercent.Direction = System.Data.ParameterDirection.Output;
                    myCommand.Parameters.Add(paramRplPercent);

                    // open connection, execute SQL
                    myConnection.Open();
                    myCommand.ExecuteNonQuery();
                    myConnection.Close();

                    // get the output values
                    rplPercent = (double)paramRplPercent.Value;

                }//using
            }//try
            catch (Exception ex)
            {
                string error = ex.Message;
                rplPercent = 0;
                ret = false;
            }

            return ret;
        }


        /// <summary>
        /// Reads the table function getFirstOfType with time written as decimal text. The square
        /// brackets quote the function name as an identifier.
        /// </summary>
        public DataTable GetRecordDataLog(int time)
        {
            DataTable DataValues = new DataTable();

            try
            {
                string sqlCommand = "Select * From dbo.[getFirstOfType](" + time.ToString() + ")";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(DataValues);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Runs getFirstOfTypeProc with time and id sent as t and m, and lets Fill build the
        /// columns from the first result set.
        /// </summary>
        public DataTable GetInterrogationDataLog(int time, int id)
        {
            DataTable DataValues = new DataTable();

            try
            {

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();


                    SqlCommand myCommand = new SqlCommand() { Connection = cnn, CommandType = CommandType.StoredProcedure };

                    myCommand.CommandText = "getFirstOfTypeProc";
                    SqlParameter param1 = new SqlParameter("t", time);
                    myCommand.Parameters.Add(param1);
                    SqlParameter param2 = new SqlParameter("m", id);
                    myCommand.Parameters.Add(param2);


                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(DataValues);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Runs getOneAtATimeProc with squitterid and rawid sent as id and m, returning the
        /// procedure's columns as they are.
        /// </summary>
        public DataTable GetReceivedDataLog(int squitterid, int rawid)
        {
            DataTable DataValues = new DataTable();

            try
            {

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();


                    SqlCommand myCommand = new SqlCommand() { Connection = cnn, CommandType = CommandType.StoredProcedure };

                    myCommand.CommandText = "getOneAtATimeProc";
                    SqlParameter param1 = new SqlParameter("id", squitterid);
                    myCommand.Parameters.Add(param1);
                    SqlParameter param2 = new SqlParameter("m", rawid);
                    myCommand.Parameters.Add(param2);


                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(DataValues);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }


            return DataValues;
        }


        /// <summary>
        /// Returns the binMask row whose MaskName equals name exactly, with null sent as an empty
        /// string. The name travels as a parameter and is not spliced into the SQL text.
        /// </summary>
        public DataTable GetSquitterByMaskName(string name)
        {
            DataTable dset = new DataTable();

            try
            {
                string sql_cmd = "SELECT maskId, MaskName, pattern, dbo.util_varbinToHexstr(pattern, length) AS Frame" +
                                    ", length, type FROM binMask WHERE MaskName = @maskName";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sql_cmd, cnn);
                    myCommand.Parameters.Add(new SqlParameter("@maskName", name ?? ""));

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(dset);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return dset;
        }

        /// <summary>
        /// Reads SquitterCountByType_Fenmenia for a uint written in decimal. GetSquitterTime calls
        /// it with milliseconds and sums column 3 of its rows.
        /// </summary>
        public DataTable GetSquitterCount(uint time)
        {
            DataTable DataValues = new DataTable();

            try
            {
                string sqlCommand = "SELECT * FROM dbo.SquitterCountByType_Fenmenia (" + time + ")";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(DataValues);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Two steps. First it counts recent messages per type over time seconds. Then it asks
        /// retrieveDfUfMsgsParsed for that many messages and keeps those whose MASKID is in id,
        /// newest first.
        /// </summary>
        public DataTable GetSquitterTime(uint[] id, double time)
        {
            DataTable DataValues = new DataTable();

            try
            {
                // time is in seconds and becomes milliseconds: 2.5 gives 2500, and the cast
                // truncates, so 0.0004 gives 0.
                DataValues = GetSquitterCount((uint)(time * 1000));

                int squittercount = 0;
                for (int i = 0; i < DataValues.Rows.Count; i++)
                {
                    // Column 3 must be a SQL int for the unboxing cast. The sum sets how many
                    // messages are requested: counts of 10, 25 and 5 request 40.
                    squittercount += (int)DataValues.Rows[i][3];
                }

                // Each extra id adds an OR clause: {3, 8} gives "WHERE MASKID=3 OR MASKID=8". An
                // empty array throws at id[0], and the catch then returns the count table from the
                // first step instead of message rows.
                string sqlCommand = "SELECT * FROM dbo.retrieveDfUfMsgsParsed (" + squittercount + ", 1) WHERE MASKID=" + id[0];

                if (id.Length > 1)
                {
                    for (int i = 1; i < id.Length; i++)
                    {
                        sqlCommand += " OR MASKID=" + id[i];
                    }
                }

                sqlCommand += "ORDER BY timeStamp desc";

                // Reset here so that a failure in the second query returns an empty table, not the
                // counts.
                DataValues = new DataTable();

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(DataValues);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Returns at most 256 rows of retrieveLastDfUFMsgsbyTime(time) whose MASKID is in id,
        /// built with the same OR chain as GetSquitterTime. With no ORDER BY, the server decides
        /// which 256 rows are kept, and an empty id throws, giving an empty table.
        /// </summary>
        public DataTable GetCaptureCount(uint[] id, long time)
        {
            DataTable DataValues = new DataTable();

            try
            {
                string sqlCommand = "SELECT Top 256 * FROM dbo.retrieveLastDfUFMsgsbyTime (" + time + ") WHERE MASKID=" + id[0];

                if (id.Length > 1)
                {
                    for (int i = 1; i < id.Length; i++)
                    {
                        sqlCommand += " OR MASKID=" + id[i];
                    }
                }

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(DataValues);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }


        /// <summary>
        /// Looks up the binMask row literally named DF20. The cast needs an int maskid, and a
        /// missing name gives 0, as does any failure.
        /// </summary>
        public int GetDF20MaskID()
        {
            int value = 0;

            try
            {
                string sqlCommand = "select maskid from binmask where maskname = 'DF20'";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    value = (int)myCommand.ExecuteScalar();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
            return (value);
        }

        /// <summary>
        /// Same lookup for the name DF21; 0 again means missing or failed.
        /// </summary>
        public int GetDF21MaskID()
        {
            int value = 0;

            try
            {
                string sqlCommand = "select maskid from binmask where maskname = 'DF21'";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    value = (int)myCommand.ExecuteScalar();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
            return (value);
        }

        /// <summary>
        /// General form of GetDF20MaskID: the name is a parameter, with null sent as an empty
        /// string, and a missing row makes the cast throw, giving 0.
        /// </summary>
        public int GetMaskIDbyMaskName(string MaskName)
        {
            int value = 0;

            try
            {
                string sqlCommand = "select maskid from binmask where maskname = @maskName";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };
                    myCommand.Parameters.Add(new SqlParameter("@maskName", MaskName ?? ""));

                    value = (int)myCommand.ExecuteScalar();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
            return (value);
        }

        /// <summary>
        /// Passes the mask and pattern bytes with their on/off flags straight to sp_SetMaskPattern.
        /// The ints are not checked.
        /// </summary>
        public void SetMaskPattern(byte[] mask, int maskonoff, byte[] pattern, int patternonoff)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_SetMaskPattern";
                    SqlParameter param1 = new SqlParameter("mask", mask);
                    myCommand.Parameters.Add(param1);
                    SqlParameter param2 = new SqlParameter("maskOnOff", maskonoff);
                    myCommand.Parameters.Add(param2);
                    SqlParameter param3 = new SqlParameter("pattern", pattern);
                    myCommand.Parameters.Add(param3);
                    SqlParameter param4 = new SqlParameter("patternOnOff", patternonoff);
                    myCommand.Parameters.Add(param4);
                    myCommand.ExecuteNonQuery();


                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Returns everything sp_getMaskID yields for a frame, flattened in row and column order.
        /// Callers must know the procedure's column order to pick the values out, and an empty list
        /// means no rows or a failure.
        /// </summary>
        public System.Collections.Generic.List<object> GetMSDataMaskId(byte[] data)
        {
            SqlDataReader myReader2 = null;

            System.Collections.Generic.List<object> lvalues = new System.Collections.Generic.List<object>();

            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_getMaskID";
                    SqlParameter param1 = new SqlParameter("frame", data);
                    myCommand.Parameters.Add(param1);
                    myReader2 = myCommand.ExecuteReader();

                    while (myReader2.Read())
                    {
                        for (int i = 0; i < myReader2.FieldCount; i++)
                        {
                            lvalues.Add(myReader2[i]);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }


            return lvalues;
        }

        /// <summary>
        /// Same flattening for sp_getFrameDescription, which receives the frame as rawFrame and
        /// fifoid as DF_UF.
        /// </summary>
        public System.Collections.Generic.List<object> GetMaskInfo(byte[] data, int fifoid)
        {
            SqlDataReader myReader2 = null;

            System.Collections.Generic.List<object> lvalues = new System.Collections.Generic.List<object>();

            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_getFrameDescription";
                    SqlParameter param1 = new SqlParameter("rawFrame", data);
                    myCommand.Parameters.Add(param1);
                    SqlParameter param2 = new SqlParameter("DF_UF", fifoid);
                    myCommand.Parameters.Add(param2);
                    myReader2 = myCommand.ExecuteReader();

                    while (myReader2.Read())
                    {
                        for (int i = 0; i < myReader2.FieldCount; i++)
                        {
                            lvalues.Add(myReader2[i]);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }


            return lvalues;
        }

        /// <summary>
        /// Appends getDescriptiveValues results to the caller's lists: column 0 to lvalues and
        /// column 1 to lnames, one pair per row, so equal indexes belong together. The lists are
        /// not cleared first, and a failure midway leaves the pairs already added.
        /// </summary>
        public void GetListOFAttributtes(int value, int version, ref System.Collections.ArrayList lnames, 
                                        ref System.Collections.ArrayList lvalues)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlDataReader myReader2 = null;

                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "getDescriptiveValues";
                    SqlParameter param1 = new SqlParameter("codingId", value);
                    myCommand.Parameters.Add(param1);
                    SqlParameter param2 = new SqlParameter("version", version);
                    myCommand.Parameters.Add(param2);
                    myReader2 = myCommand.ExecuteReader();

                    while (myReader2.Read())
                    {
                        lvalues.Add(myReader2[0]);
                        lnames.Add(myReader2[1]);
                    }
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Finds the code whose descriptive string equals attribute for a coding id and version.
        /// The ints go into the text and the string goes as a parameter. No match gives 0, which
        /// cannot be told apart from a real code 0.
        /// </summary>
        public int GetAttributeValue(int coding, int version, string attribute)
        {
            int value = 0;

            try
            {
                string sqlCommand = "SELECT code FROM CodeDescriptiveValues WHERE (codingId = " + coding + ") AND (Version = " + version + ") AND (string = @attribute)";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };
                    myCommand.Parameters.Add(new SqlParameter("@attribute", attribute ?? ""));

                    value = (int)myCommand.ExecuteScalar();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
            return (value);
        }

        /// <summary>
        /// Reads the scalar util_GetCountByType; a non-int or NULL result gives 0.
        /// </summary>
        public int GetCountByType()
        {
            int value = 0;

            try
            {
                string sqlCommand = "SELECT dbo.util_GetCountByType()";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    value = (int)myCommand.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
            return (value);
        }


        /// <summary>
        /// Reads the code column of the powerCorrection row for one target. The path and pwr of the
        /// same row need two further round trips through the methods below.
        /// </summary>
        public int GetPowerCorrectionValue(short target)
        {
            int value = 0;

            try
            {
                string sqlCommand = "SELECT code FROM powerCorrection WHERE (targetAtt = " + target + ")";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    value = (int)myCommand.ExecuteScalar();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
            return (value);
        }

        /// <summary>
        /// Reads the path column of the same powerCorrection row that GetPowerCorrectionValue uses;
        /// a missing row gives 0.
        /// </summary>
        public int GetPowerCorrectionPath(short target)
        {

            int value = 0;

            try
            {
                string sqlCommand = "SELECT path FROM powerCorrection WHERE (targetAtt = " + target + ")";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    value = (int)myCommand.ExecuteScalar();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
            return (value);

        }

        /// <summary>
        /// Reads the pwr column for the target; like its two siblings, it returns 0 for a missing
        /// row or a non-int column.
        /// </summary>
        public int GetPowerCorrectionPwr(short target)
        {
            int value = 0;

            try
            {
                string sqlCommand = "SELECT pwr FROM powerCorrection WHERE (targetAtt = " + target + ")";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    value = (int)myCommand.ExecuteScalar();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
            return (value);
        }


        /// <summary>
        /// Runs populateUfDfExportLog with rawIdx and returns the first value of its first result
        /// row as an int. No result set, a NULL or a non-int value gives 0.
        /// </summary>
        public int GetLastRawID(int rawid)
        {

            int lastrawid = 0;

            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand()
                    {
                        Connection = cnn,
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "populateUfDfExportLog"
                    };

                    SqlParameter param3 = new SqlParameter("rawIdx", rawid);
                    myCommand.Parameters.Add(param3);

                    lastrawid = (int)myCommand.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return lastrawid;
        }


        /// <summary>
        /// Finds masks whose name contains name anywhere. The % signs are added in SQL around the
        /// parameter, so an empty or null name matches every non-NULL MaskName.
        /// </summary>
        public DataTable GetUATPayLoadMaskID(string name)
        {
            DataTable dset = new DataTable();

            try
            {
                string sql_cmd = "SELECT maskId, MaskName FROM binmask WHERE MaskName LIKE '%' + @name + '%'";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sql_cmd, cnn);
                    myCommand.Parameters.Add(new SqlParameter("@name", name ?? ""));

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(dset);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return dset;
        }

        /// <summary>
        /// Calls UAT_defaults2Temp with a mask id and the doSelect byte and reads the rows into the
        /// seventeen-column layout of GetMaskIDFieldsCollection, so the positions match what
        /// UpdateDecodedFields reads.
        /// </summary>
        public DataTable GetUATPLMaskIDFieldsCollection(int maskid, byte doselect)
        {
            DataTable DataValues = new DataTable();

            try
            {
                DataValues.Columns.Add("FieldID");
                DataValues.Columns.Add("FieldName");
                DataValues.Columns.Add("Value");
                DataValues.Columns.Add("Unit");
                DataValues.Columns.Add("StartBit");
                DataValues.Columns.Add("MaxBits");
                DataValues.Columns.Add("Format");
                DataValues.Columns.Add("LSB");
                DataValues.Columns.Add("Note");
                DataValues.Columns.Add("Low");
                DataValues.Columns.Add("High");
                DataValues.Columns.Add("Precision");
                DataValues.Columns.Add("CodingID");
                DataValues.Columns.Add("Editable");
                DataValues.Columns.Add("Visible");
                DataValues.Columns.Add("IncludeInvalid");
                DataValues.Columns.Add("ValueInvalid");


                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand()
                    {
                        Connection = cnn,
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "UAT_defaults2Temp"
                    };

                    SqlParameter param1 = new SqlParameter("maskID", maskid);
                    myCommand.Parameters.Add(param1);

                    SqlParameter param2 = new SqlParameter("doSelect", doselect);
                    myCommand.Parameters.Add(param2);

                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        string[] fields = new string[myReader.FieldCount];
                        for (int i = 0; i < myReader.FieldCount; i++)
                        {
                            fields[i] = (myReader[i].ToString().Length > 1) ? myReader[i].ToString().Trim() : myReader[i].ToString();
                        }
                        DataValues.Rows.Add(fields);
                    }

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// The only query that uses the shared cnn field, so OpenConnection must come first;
        /// without it ExecuteReader throws and null is returned. The reader is returned open, so
        /// the caller must read and close it before running another command on cnn and before
        /// CloseConnection.
        /// </summary>
        public SqlDataReader GetLastDataReceivedPage(int lastufdfId, int lastuatid)
        {
            SqlDataReader drPageData = null;

            try
            {
                SqlCommand myCommand = new SqlCommand()
                {
                    Connection = cnn,
                    CommandType = CommandType.StoredProcedure,
                    CommandText = "retrieveUfDfReport"
                };

                SqlParameter param1 = new SqlParameter("@lastIdUfDf", lastufdfId);
                myCommand.Parameters.Add(param1);

                SqlParameter param2 = new SqlParameter("@lastIdUat", lastuatid);
                myCommand.Parameters.Add(param2);


                drPageData = myCommand.ExecuteReader();

            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return drPageData;
        }

        /// <summary>
        /// Stores value as the t0 session variable through the integer setter procedure.
        /// </summary>
        public void SetITStampCorrection(int value)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_SetSessionVarInitValue";
                    SqlParameter param1 = new SqlParameter("pVarName", "t0");
                    myCommand.Parameters.Add(param1);
                    SqlParameter param2 = new SqlParameter("@pintValue", value);
                    myCommand.Parameters.Add(param2);
                    myCommand.ExecuteNonQuery();


                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        public void AddDO317Target(int targetid, byte[] targetdata)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_GetDO317Targets";
                    SqlParameter param1 = new SqlParameter("@pid", targetid);
                    myCommand.Parameters.Add(param1);
                    SqlParameter param2 = new SqlParameter("@pdata", targetdata);
                    myCommand.Parameters.Add(param2);
                    myCommand.ExecuteNonQuery();


                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Collects column 0 of every sp_GetDO317Data row as its own byte array, with each array
        /// sized to the bytes actually read.
        /// </summary>
        public System.Collections.ArrayList GetDO317Data()
        {

            System.Collections.ArrayList llist = new System.Collections.ArrayList();

            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_GetDO317Data";
                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        byte[] buffer = new byte[250];
                        // GetBytes copies up to 250 bytes of column 0 and returns how many it
                        // copied: a 40-byte value gives a 40-byte array, and bytes past 250 are
                        // not read. A NULL column throws and ends the read, keeping the earlier
                        // rows.
                        long size = myReader.GetBytes(0, 0, buffer, 0, 250);

                        byte[] bytes = new byte[size];
                        Buffer.BlockCopy(buffer, 0, bytes, 0, (int)size);

                        llist.Add(bytes);

                    }


                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }


            return llist;
        }

        /// <summary>
        /// Runs the same sp_GetDO317Data procedure with the same 250-byte copy as GetDO317Data, so
        /// both return equal lists for the same data.
        /// </summary>
        public System.Collections.ArrayList GetSimulaData()
        {

            System.Collections.ArrayList llist = new System.Collections.ArrayList();

            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_GetDO317Data";
                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        byte[] buffer = new byte[250];
                        long size = myReader.GetBytes(0, 0, buffer, 0, 250);

                        byte[] bytes = new byte[size];
                        Buffer.BlockCopy(buffer, 0, bytes, 0, (int)size);

                        llist.Add(bytes);

                    }


                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }


            return llist;
        }


        /// <summary>
        /// Returns only the cnt column of countByFrameType, so each row holds a count without the
        /// type it belongs to, in the order the function returns them.
        /// </summary>
        public DataTable GetMsgTypeCnts()
        {
            DataTable DataValues = new DataTable();

            try
            {
                string sqlCommand = "Select cnt From dbo.countByFrameType()";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(DataValues);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Counts the rows that retrieveDfUfMsgsParsed(500, 0) returns per frame type, joined to
        /// bin_FrameTypes for the name, and leaves out MaskId 5. The count has no alias, so the
        /// table names that column Column1.
        /// </summary>
        public DataTable GeCountByIntReply()
        {
            DataTable DataValues = new DataTable();

            try
            {
                string sqlCommand = "Select tb.typeId, typeName, count(*) from dbo.retrieveDfUfMsgsParsed(500,0) tb inner join bin_FrameTypes bft on bft.typeId = tb.TypeId where MaskId != 5 group by tb.typeId, typeName";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(DataValues);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Sends value as On_Off to Xpdr_triggerOnOff. ExecuteScalar is used, and whatever it reads
        /// is discarded.
        /// </summary>
        public void SetXPDRTrigger(int value)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "Xpdr_triggerOnOff";
                    SqlParameter param2 = new SqlParameter("On_Off", value);
                    myCommand.Parameters.Add(param2);
                    myCommand.ExecuteScalar();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Sets one message's trap status through sp_SetXPDRMessages, sending status and messageid
        /// as pTrap and pMessageID.
        /// </summary>
        public void SetXPDRTrapMessageID(int messageid, int status)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_SetXPDRMessages";
                    SqlParameter param1 = new SqlParameter("pTrap", status);
                    myCommand.Parameters.Add(param1);
                    SqlParameter param2 = new SqlParameter("pMessageID", messageid);
                    myCommand.Parameters.Add(param2);
                    myCommand.ExecuteNonQuery();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Group-level counterpart of SetXPDRTrapMessageID, through sp_SetXPDRFilterGroup with
        /// pTrap and pgroupID.
        /// </summary>
        public void SetXPDRTrapGroupID(int groupid, int status)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_SetXPDRFilterGroup";
                    SqlParameter param1 = new SqlParameter("pTrap", status);
                    myCommand.Parameters.Add(param1);
                    SqlParameter param2 = new SqlParameter("pgroupID", groupid);
                    myCommand.Parameters.Add(param2);
                    myCommand.ExecuteNonQuery();

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Returns the result of XPDR_GetRates_Data as a new table, with its columns taken from the
        /// function.
        /// </summary>
        public DataTable GetXPDRDataRate(DataSet dset, string stable)
        {
            DataTable DataValues = new DataTable();

            try
            {
                string sqlCommand = "Select * From XPDR_GetRates_Data()";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(DataValues);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Lists messages that are both Selected and Defined, ordered by FPGAIndex, then
        /// RegisterNumber, then MessageName, and returns them as a new table.
        /// </summary>
        public DataTable GetXPDRMessageSelected(DataSet dset, string stable)
        {
            DataTable DataValues = new DataTable();

            try
            {
                string sqlCommand = "SELECT MessageId, MessageName, Selected, IsPosition, FPGAIndex FROM Messages " +
                                    "WHERE (Selected = 1) AND (Defined = 1) ORDER BY FPGAIndex, RegisterNumber, MessageName";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(DataValues);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Lists the filter groups flagged IsXPDR with their Active flag, ordered by GroupId.
        /// </summary>
        public DataTable GetXPDRFilterGroup()
        {
            DataTable DataValues = new DataTable();

            try
            {
                string sqlCommand = "SELECT GroupId, Name, Active FROM filterGroups WHERE IsXPDR = 1 Order By GroupId";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(DataValues);


                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Counts selected, defined messages that belong to active transponder groups.
        /// Convert.ToByte throws once the count passes 255, and the catch then returns 0, the same
        /// as no matches.
        /// </summary>
        public byte GetXPDRMessageGroupActive()
        {
            byte iselected = 0;

            try
            {
                string sqlCommand = "SELECT count(*) FROM dbo.Messages M Inner join dbo.filterGroups FG ON FG.GroupId = M.GroupId " +
                                        "WHERE (M.Selected = 1) AND (M.Defined = 1) and (FG.IsXpdr = 1) AND (FG.Active = 1)";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn) { Connection = cnn, CommandType = CommandType.Text };

                    iselected = Convert.ToByte(myCommand.ExecuteScalar());
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
                iselected = 0;
            }

            return iselected;
        }

        /// <summary>
        /// Lists the defined messages of one group with their Selected flag, ordered by
        /// RegisterNumber and then MessageName; the id is written into the text as decimal.
        /// </summary>
        public DataTable GetXPDRMessagesFilterGroup(int groupid)
        {
            DataTable DataValues = new DataTable();

            try
            {
                string sqlCommand = "SELECT MessageId, MessageName, Selected FROM Messages WHERE GroupId = " + groupid + " AND Defined = 1 ORDER BY RegisterNumber, MessageName";

                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(DataValues);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }


        /// <summary>
        /// Runs sp_InitializeMessagesSelected with no parameters; the procedure decides what the
        /// Selected flags are reset to.
        /// </summary>
        public void InitializeMessagesSelected()
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_InitializeMessagesSelected";
                    myCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Sends genid and antenna as pGen and pAntenna to sp_SetGenToAntenna.
        /// </summary>
        public void SetGenAntenna(int genid, int antenna)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();
                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_SetGenToAntenna";
                    SqlParameter param1 = new SqlParameter("pGen", genid);
                    myCommand.Parameters.Add(param1);
                    SqlParameter param2 = new SqlParameter("pAntenna", antenna);
                    myCommand.Parameters.Add(param2);
                    myCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Runs sp_ExtractXpdrSquitters with no parameters; RemoveOldXpdrSquitters is its clean-up
        /// counterpart.
        /// </summary>
        public void ExtractXpdrSquitters()
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_ExtractXpdrSquitters";
                    myCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Runs sp_DeleteOldXpdrSquitters with no parameters; which rows count as old is decided by
        /// the procedure.
        /// </summary>
        public void RemoveOldXpdrSquitters()
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(Connectionstring))
                {
                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand();
                    myCommand.Connection = cnn;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.CommandText = "sp_DeleteOldXpdrSquitters";
                    myCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Reads the newest Cal_Info row, the one with the highest CalID, from the calibration
        /// catalog. Result 'Incomplete' is shown as Fail and anything else, NULL included, as Pass,
        /// since a NULL never equals 'Incomplete'.
        /// </summary>
        public DataTable GetCalInfo()
        {
            DataTable DataValues = new DataTable();

            try
            {
                string sqlCommand = "SELECT TOP (1) Cal_Date, CASE WHEN Result = 'Incomplete' THEN 'Fail' ELSE 'Pass' END AS sResult FROM dbo.Cal_Info ORDER BY CalID DESC";

                using (SqlConnection cnn = new SqlConnection(CalConnectionString))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter DataAdapter = new SqlDataAdapter();
                    DataAdapter.SelectCommand = myCommand;
                    DataAdapter.Fill(DataValues);


                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Calls TS_getPowerTable in the calibration catalog with freq, topBot and port, copying
        /// rows into two string columns, Index and Value. A result with more than two fields makes
        /// Rows.Add throw.
        /// </summary>
        public DataTable GetPowerTable(int freq, int topbot, int port)
        {
            DataTable DataValues = new DataTable();

            try
            {
                DataValues.Columns.Add("Index");
                DataValues.Columns.Add("Value");


                using (SqlConnection cnn = new SqlConnection(CalConnectionString))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand()
                    {
                        Connection = cnn,
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "TS_getPowerTable"
                    };
                    SqlParameter param1 = new SqlParameter("freq", freq);
                    myCommand.Parameters.Add(param1);
                    SqlParameter param2 = new SqlParameter("topBot", topbot);
                    myCommand.Parameters.Add(param2);
                    SqlParameter param3 = new SqlParameter("port", port);
                    myCommand.Parameters.Add(param3);



                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        string[] fields = new string[myReader.FieldCount];
                        for (int i = 0; i < myReader.FieldCount; i++)
                        {
                            fields[i] = myReader[i].ToString();
                        }
                        DataValues.Rows.Add(fields);
                    }

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Calls the same TS_getPowerTable without a freq parameter, so only topBot and port are
        /// sent. The two-column copy is the same as in GetPowerTable.
        /// </summary>
        public DataTable GetNGPowerTable(int topbot, int port)
        {
            DataTable DataValues = new DataTable();

            try
            {
                DataValues.Columns.Add("Index");
                DataValues.Columns.Add("Value");


                using (SqlConnection cnn = new SqlConnection(CalConnectionString))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand()
                    {
                        Connection = cnn,
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "TS_getPowerTable"
                    };

                    SqlParameter param2 = new SqlParameter("topBot", topbot);
                    myCommand.Parameters.Add(param2);
                    SqlParameter param3 = new SqlParameter("port", port);
                    myCommand.Parameters.Add(param3);

                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        string[] fields = new string[myReader.FieldCount];
                        for (int i = 0; i < myReader.FieldCount; i++)
                        {
                            fields[i] = myReader[i].ToString();
                        }
                        DataValues.Rows.Add(fields);
                    }

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Returns the rows of Cal_RxLogAmp for one receiver and frequency, ordered by dBin. It
        /// first counts the table's columns to pick a query that exists in this catalog's schema.
        /// </summary>
        public DataTable GetCalLogDetTable(int freq, int topbot)
        {
            DataTable DataValues = new DataTable();

            int iColumns = 0;
            string sqlCmd = "Select count(*) from sys.columns where object_id = OBJECT_ID('Cal_RxLogAmp')";


            try
            {
                using (SqlConnection cnn = new SqlConnection(CalConnectionString))
                {

                    cnn.Open();

                    SqlCommand myCmd = new SqlCommand(sqlCmd, cnn);
                    myCmd.Connection = cnn;
                    myCmd.CommandType = CommandType.Text;
                    // sys.columns counts this table's columns. A missing table gives 0, which
                    // takes the else branch, whose query then fails and leaves an empty table.
                    iColumns = (int)myCmd.ExecuteScalar();

                    if (iColumns > 5)
                    {
                        sqlCmd = "Select dBin, dBout, dB_SA from Cal_RxLogAmp where rcvr = " + topbot + " and Freq = " + freq + " order by dBin";
                    }
                    else
                    {
                        // The else branch makes up dB_SA from dBin, so callers always get three
                        // columns named dBin, dBout and dB_SA whichever schema is present.
                        sqlCmd = "Select dBin, dBout, cast(dBin as float) as dB_SA from Cal_RxLogAmp where rcvr = " + topbot + " and Freq = " + freq + " order by dBin";
                    }

                    myCmd = new SqlCommand(sqlCmd, cnn);

                    SqlDataAdapter myAdapter = new SqlDataAdapter();
                    myAdapter.SelectCommand = myCmd;
                    myAdapter.Fill(DataValues);

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// True only when the first Cal_Info row's ver_spare is exactly "NEW". The comparison is
        /// case-sensitive, a missing row compares null and gives false, and a NULL value fails the
        /// string cast, also giving false.
        /// </summary>
        public bool CalLogDetNew()
        {
            bool bNew = false;

            try
            {
                string sqlCmd = "Select ver_spare from Cal_Info";

                using (SqlConnection cnn = new SqlConnection(CalConnectionString))
                {

                    cnn.Open();

                    SqlCommand myCmd = new SqlCommand(sqlCmd, cnn);
                    myCmd.Connection = cnn;
                    myCmd.CommandType = CommandType.Text;
                    string scalID = (string)myCmd.ExecuteScalar();
                    if (string.Compare(scalID, "NEW") == 0)
                    {
                        bNew = true;
                    }

                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return bNew;
        }

        /// <summary>
        /// Returns column 3 of the Cal_RxPortPath row for channel ch that lies nearest to freq on a
        /// side chosen by frequency band. It returns -50 when nothing matches or the query fails.
        /// </summary>
        public double GetCalPathTable(int ch, int freq)
        {
            DataTable pathTable = new DataTable();
            double calpath = -50;

            try
            {
                string sqlCommand = "Select top 1 * from Cal_RxPortPath where ch =" + ch + " and ";

                // Examples: 1000 picks the lowest Freq at or above 1000; 1045 the highest at or
                // below 1045; 1075 the lowest at or above; 1100 the highest at or below. Band
                // edges belong to the lower band, so 1030 searches upward.
                if (freq <= 1030)
                {
                    sqlCommand = sqlCommand + "Freq >= " + freq + " order by freq asc";
                }
                else if (freq <= 1060)
                {
                    sqlCommand = sqlCommand + "Freq <= " + freq + " order by freq desc";
                }
                else if (freq <= 1090)
                {
                    sqlCommand = sqlCommand + "Freq >= " + freq + " order by freq asc";
                }
                else
                {
                    sqlCommand = sqlCommand + "Freq <= " + freq + " order by freq desc";
                }

                using (SqlConnection cnn = new SqlConnection(CalConnectionString))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter myAdapter = new SqlDataAdapter();
                    myAdapter.SelectCommand = myCommand;
                    myAdapter.Fill(pathTable);
                }

                // Column 3 is taken by position from SELECT * and must be a SQL float. With no
                // row, Rows[0] throws and -50 is returned.
                calpath = (double)pathTable.Rows[0][3];
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return calpath;
        }

        /// <summary>
        /// Returns the IQgen and NA columns for one receiver from Cal_phaseCorrection, in whatever
        /// order the server returns them.
        /// </summary>
        public System.Data.DataTable GetCalPhaseCorrection(int value)
        {
            DataTable DataValues = new DataTable();

            try
            {
                string sqlCommand = "Select IQgen, NA from Cal_phaseCorrection where Rec = " + value;

                using (SqlConnection cnn = new SqlConnection(CalConnectionString))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter myAdapter = new SqlDataAdapter();
                    myAdapter.SelectCommand = myCommand;
                    myAdapter.Fill(DataValues);
                }

            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Returns the whole Cal_phaseCorrection table, ordered by rec and then idx, so each
        /// receiver's entries come together and in index order.
        /// </summary>
        public System.Data.DataTable GetCalPhaseCorrection()
        {
            DataTable DataValues = new DataTable();

            try
            {
                string sqlCommand = "Select rec, idx, IQgen, NA from Cal_phaseCorrection order by rec, idx";

                using (SqlConnection cnn = new SqlConnection(CalConnectionString))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter myAdapter = new SqlDataAdapter();
                    myAdapter.SelectCommand = myCommand;
                    myAdapter.Fill(DataValues);
                }

            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Returns ch and ph from the eight Cal_RxPortPath rows at freq 1030 with the highest
        /// calId.
        /// </summary>
        public System.Data.DataTable GetCalPhaseOffsets()
        {
            DataTable DataValues = new DataTable();

            try
            {
                string sqlCommand = "Select top 8 ch, ph from Cal_RxPortPath where freq = 1030 order by calId desc";

                using (SqlConnection cnn = new SqlConnection(CalConnectionString))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter myAdapter = new SqlDataAdapter();
                    myAdapter.SelectCommand = myCommand;
                    myAdapter.Fill(DataValues);
                }

            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return DataValues;
        }

        /// <summary>
        /// Reports whether Cal_ExtPwrRng holds any setting above 256, after checking that Cal_Info
        /// exists in the calibration catalog.
        /// </summary>
        public bool ExistTableForQuarterResolution()
        {

            int iExists = 0;
            bool blnValue = false;

            try
            {
                string sqlCmd = "SELECT 1 FROM sys.tables WHERE name = 'Cal_Info'";

                using (SqlConnection cnn = new SqlConnection(CalConnectionString))
                {

                    cnn.Open();

                    SqlCommand myCmd = new SqlCommand(sqlCmd, cnn);
                    myCmd.Connection = cnn;
                    myCmd.CommandType = CommandType.Text;
                    // When Cal_Info is missing, the query returns null and this cast throws,
                    // giving false. Otherwise the value is overwritten below; only the fact that
                    // this line did not throw matters.
                    iExists = (int)myCmd.ExecuteScalar();

                    sqlCmd = "SELECT count(*) FROM Cal_ExtPwrRng WHERE (setting > 256)";

                    myCmd = new SqlCommand(sqlCmd, cnn);
                    iExists = (int)myCmd.ExecuteScalar();
                    if (iExists > 0)
                        blnValue = true;
                }

            }
            catch (Exception ex)
            {
                string error = ex.Message;
                blnValue = false;
            }

            return blnValue;
        }

        /// <summary>
        /// Splits each matching setting into setting / 256 and setting % 256. Setting 1300 gives
        /// Coarse_Att 5 and Fine_Att 20. Only rows with the smallest sw for the same freq, port,
        /// gen and pwr are returned.
        /// </summary>
        public DataTable GetCalMaxAttenuation(int freq, int port, int gen, int pwr)
        {
            DataTable QueryTable = new DataTable();

            try
            {
                string sqlCommand = "select setting / 256 as Coarse_Att, setting % 256 as Fine_Att " +
                                        " from Cal_ExtPwrRng where Freq = " + freq + " and port = " + port + " and gen = " + gen + " and pwr = " + pwr +
                                        " and sw = (select min(sw) from Cal_ExtPwrRng where Freq = " + freq + " and port = " + port + " and gen = " + gen +
                                        " and pwr = " + pwr + ")";

                using (SqlConnection cnn = new SqlConnection(CalConnectionString))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter myAdapter = new SqlDataAdapter();
                    myAdapter.SelectCommand = myCommand;
                    myAdapter.Fill(QueryTable);
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return QueryTable;
        }

        /// <summary>
        /// Asks get025Code for a code at a power. The sw argument is found by a subquery: the
        /// smallest sw at Freq 1090 for this port, using genMax and powermax instead of gen. The
        /// power uses invariant culture, so 12.25 stays "12.25".
        /// </summary>
        public DataTable GetAttCode( double power, int port, int gen, int frq, int powermax, int genMax)
        {
            DataTable QueryTable = new DataTable();

            try
            {
                string sqlCommand = "Select sw, fullcode as setting from dbo.get025Code(";
                sqlCommand = sqlCommand + port.ToString() + ", ";
                sqlCommand = sqlCommand + gen.ToString() + ", ";
                // Example: port 2, gen 1, genMax 3, powermax 10, frq 1030 and power 12.25 give
                // "get025Code(2, 1, (select min(sw) ... port = 2 and gen = 3 and pwr = 10), 1030,
                // 12.25)".
                sqlCommand +="(select min(sw) from Cal_ExtPwrRng where Freq  = 1090 and  port = ";
                sqlCommand = sqlCommand + port.ToString() + " and gen = ";
                sqlCommand = sqlCommand + genMax.ToString() + " and pwr = ";
                sqlCommand = sqlCommand + powermax.ToString() + "), ";
                sqlCommand = sqlCommand + frq.ToString() + ", ";
                sqlCommand = sqlCommand + power.ToString(CultureInfo.InvariantCulture) + ")";



                using (SqlConnection cnn = new SqlConnection(CalConnectionString))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter myAdapter = new SqlDataAdapter();
                    myAdapter.SelectCommand = myCommand;
                    myAdapter.Fill(QueryTable);
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return QueryTable;
        }

        /// <summary>
        /// Overload where the caller supplies sw directly, so no subquery runs; the other arguments
        /// are formatted the same way.
        /// </summary>
        public DataTable GetAttCode(double power, int port, int gen, int frq, int sw)
        {
            DataTable QueryTable = new DataTable();

            try
            {
                string sqlCommand = "Select sw, fullcode as setting from dbo.get025Code(";
                sqlCommand = sqlCommand + port.ToString() + ", ";
                sqlCommand = sqlCommand + gen.ToString() + ", ";
                sqlCommand = sqlCommand + sw.ToString() + ", ";
                sqlCommand = sqlCommand + frq.ToString() + ", ";
                sqlCommand = sqlCommand + power.ToString(CultureInfo.InvariantCulture) + ")";

                using (SqlConnection cnn = new SqlConnection(CalConnectionString))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter myAdapter = new SqlDataAdapter();
                    myAdapter.SelectCommand = myCommand;
                    myAdapter.Fill(QueryTable);
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return QueryTable;
        }

        /// <summary>
        /// Reads the Cal_RxPortPath rows with negative ch, where freq holds a correction value
        /// named Corr. The receiver number is -ch - 1: ch -1 gives 0 and ch -2 gives 1, and
        /// ordering by ch descending lists receivers from 0 upward.
        /// </summary>
        public DataTable GetFreqCorrection()
        {
            DataTable QueryTable = new DataTable();

            try
            {
                string sqlCommand = "Select (((-1) * ch) - 1) as rcvr, freq as Corr from Cal_RxPortPath where ch < 0 order by ch desc";

                using (SqlConnection cnn = new SqlConnection(CalConnectionString))
                {

                    cnn.Open();

                    SqlCommand myCommand = new SqlCommand(sqlCommand, cnn);

                    SqlDataAdapter myAdapter = new SqlDataAdapter();
                    myAdapter.SelectCommand = myCommand;
                    myAdapter.Fill(QueryTable);
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return QueryTable;
        }

        /// <summary>
        /// True when the first Cal_Info row's VeryLow_Table is above 0. A missing row, a NULL or a
        /// non-int column throws and gives false.
        /// </summary>
        public bool IsVeryLowCalibrated()
        {
            int iVeryLow = 0;
            bool blnValue = false;

            try
            {
                string sqlCommand = "SELECT TOP (1) VeryLow_Table FROM dbo.Cal_Info";

                using (SqlConnection cnn = new SqlConnection(CalConnectionString))
                {

                    cnn.Open();

                    SqlCommand myCmd = new SqlCommand(sqlCommand, cnn);
                    myCmd.Connection = cnn;
                    myCmd.CommandType = CommandType.Text;
                    iVeryLow = (int)myCmd.ExecuteScalar();
                    blnValue = iVeryLow > 0;
                }

            }
            catch (Exception ex)
            {
                string error = ex.Message;
                blnValue = false;
            }

            return blnValue;
        }
    }
}
