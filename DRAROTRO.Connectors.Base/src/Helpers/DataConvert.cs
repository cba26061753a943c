using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Data.OleDb;

namespace DRAROTRO.Connectors.Base.Helpers
{
    static public class DataConvert
    {

        public static DataTable GetDataTableFromObjects(object[] objects)
        {
            DataTable dt = null;
            // A null or empty array gives null rather than an empty table. The table shape comes
            // only from the first object.
            if (objects != null && objects.Length > 0)
            {
                dt = GetTableDefenition(objects[0]);
                foreach (object obj in objects)
                {
                    GetDataTableFromObject(dt, obj);
                }
            }
            return dt;
        }


        public static DataTable GetDataTableFromObject(object obj)
        {
            DataTable dt = GetTableDefenition(obj);
            GetDataTableFromObject(dt, obj);

            return dt;
        }


        public static DataTable GetTableDefenition(object obj)
        {
            // The table is named after the type that DispatchUtility reports, and it starts with
            // no columns.
            return new DataTable(DispatchUtility.GetType(obj, false).Name);
        }


        public static void GetMyProperties(Object obj)
        {
            // GetMyProperties any object type without know the type first here we are using GetType.
            foreach (PropertyInfo info in obj.GetType().GetProperties())
            {
                MethodInfo method = info.GetGetMethod();

                // Only properties whose getter returns an array are printed, and each element is
                // written as Name:value for every one of its properties.
                if (method.ReturnType.IsArray)
                {
                    foreach (var innerObj in (Array)method.Invoke(obj, null))
                    {
                        foreach (PropertyInfo innerInfo in innerObj.GetType().GetProperties())
                        {
                            System.Console.WriteLine(innerInfo.Name + ":" + innerInfo.GetGetMethod().Invoke(innerObj, null).ToString());
                        }
                    }
                }

            }
        }

        // Add a row for an Object to a DataTable.
        public static DataTable GetDataTableFromObject(DataTable dt, Object obj)
        {
            DataRow row = dt.NewRow();

            // Only columns already defined on dt are filled. Each value comes from
            // DispatchUtility.Invoke with the column name as the member name.
            foreach (DataColumn col in dt.Columns)
            {
                row[col.ColumnName] = DispatchUtility.Invoke(obj, col.ColumnName, null);
            }
            // The row is added to dt itself, and the same table is returned so calls can be
            // chained.
            dt.Rows.Add(row);

            return dt;
        }


        // Convert an ADO Recordset to a DataSet
        public static DataSet ConvertToDataSet(dynamic myRS)
        {
            OleDbDataAdapter adapter = new OleDbDataAdapter();
            DataSet dataSet = new DataSet();

            if (!(myRS == null))
            {
                // The adapter reads the ADO recordset into a table named "MyTable" in dataSet.
                adapter.Fill(dataSet, myRS, "MyTable");

            }
            else
            {
                // With no recordset, the data set still holds a table named "MyTable", so callers
                // find the same table name either way.
                dataSet.Tables.Add(new DataTable("MyTable"));
            }
            return dataSet;
        }


        // Convert a DataTable to a Recordset
        internal static dynamic ConvertToRecordset(DataTable inTable)
        {
            dynamic adoFieldAttributes;
            dynamic myRS = Activator.CreateInstance(Type.GetTypeFromProgID("ADODB.Recordset"));
            dynamic fields = myRS.Fields;
            DataColumnCollection columns = inTable.Columns;

            foreach (DataColumn col in columns)
            {
                if (col.AllowDBNull)
                {
                    // Only AllowDBNull columns accept null, and every other column gets
                    // adFldUnspecified (-1).
                    adoFieldAttributes = FieldAttributeEnum.adFldIsNullable;
                }
                else
                {
                    adoFieldAttributes = FieldAttributeEnum.adFldUnspecified;
                }

                // TranslateType returns a boxed enum because the argument goes through a dynamic
                // COM call. MaxLength is passed as it stands on the column.
                fields.Append(col.ColumnName, TranslateType(col.DataType), col.MaxLength, adoFieldAttributes, null);
            };


            // Missing.Value for source and connection opens a recordset built in memory with no
            // connection. Fields can only be appended before this Open, so the column loop must
            // run first.
            myRS.Open(Missing.Value, Missing.Value, CursorTypeEnum.adOpenDynamic, LockTypeEnum.adLockBatchOptimistic, 0);


            foreach (DataRow iRow in inTable.Rows)
            {

                // Add a New row to the myRS
                myRS.AddNew(Missing.Value, Missing.Value);


                // Fields are addressed by position, which relies on them having been appended in
                // the same order as inTable.Columns.
                for (int i = 0; i <= columns.Count - 1; i++)
                {
                    if (columns[i].DataType.UnderlyingSystemType.ToString() == "System.Guid")
                    {
                        // Guid columns were declared adVarChar by TranslateType, so the value is
                        // written as its string form to match.
                        fields[i].Value = iRow[i].ToString();
                    }
                    else
                    {
                        fields[i].Value = iRow[i];
                    }
                };
            }


            // An empty table leaves the recordset at EOF with no rows, and MoveFirst would raise
            // an error there. After at least one AddNew, the cursor is on the last row added, so
            // it is moved back to the first.
            if (!(myRS.EOF && myRS.EOF))
            {
                myRS.MoveFirst();
            }

            return myRS;

        }


        internal static object TranslateType(Type columnType)
        {

            // Matching is on the full type name. Decimal becomes adCurrency, Guid becomes
            // adVarChar, and any type not listed becomes adVariant.
            switch (columnType.UnderlyingSystemType.ToString())
            {
                case "System.Boolean":
                    {
                        return DataTypeEnum.adBoolean;
                    }

                case "System.Byte":
                    {
                        return DataTypeEnum.adUnsignedTinyInt;
                    }

                case "System.Char":
                    {
                        return DataTypeEnum.adChar;
                    }

                case "System.DateTime":
                    {
                        return DataTypeEnum.adDate;
                    }

                case "System.Decimal":
                    {
                        return DataTypeEnum.adCurrency;
                    }

                case "System.Double":
                    {
                        return DataTypeEnum.adDouble;
                    }

                case "System.Int16":
                    {
                        return DataTypeEnum.adSmallInt;
                    }

                case "System.Int32":
                    {
                        return DataTypeEnum.adInteger;
                    }

                case "System.Int64":
                    {
                        return DataTypeEnum.adBigInt;
                    }

                case "System.SByte":
                    {
                        return DataTypeEnum.adTinyInt;
                    }

                case "System.Single":
                    {
                        return DataTypeEnum.adSingle;
                    }

                case "System.UInt16":
                    {
                        return DataTypeEnum.adUnsignedSmallInt;
                    }

                case "System.UInt32":
                    {
                        return DataTypeEnum.adUnsignedInt;
                    }

                case "System.UInt64":
                    {
                        return DataTypeEnum.adUnsignedBigInt;
                    }

                case "System.String":
                    {
                        return DataTypeEnum.adVarChar;
                    }

                case "System.Guid":
                    {
                        return DataTypeEnum.adVarChar;
                    }

                default:
                    {
                        return DataTypeEnum.adVariant;
                    }
            }
        }


        // Converts a DataRow to an Entity
        // NOTE: Passed in row data will only be mapped to those properties which have
        // NOTE: matching object Property names and DataRow column names
        public static T ConvertDataRowToEntity<T>(DataRow row) where T : class, new()
        {

            // Properties match column names case-insensitively. Columns with no matching public
            // instance property, or whose property has no setter, are skipped and keep the value
            // set by T's constructor.
            System.Type entPropertyType = typeof(T);
            T newEntityObj = new T();

            // map all the passed in datarow's columns to this entity's named property
            foreach (DataColumn col in row.Table.Columns)
            {
                // get the name of our column
                var colName = col.ColumnName;

                // get the corresponding property - there should be a match
                var pInfo = (entPropertyType.GetProperty(colName, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance));

                // make sure we got one
                if ((pInfo != null) && pInfo.CanWrite) // only map if 'setter' exists on the backing entity property
                {
                    // get the current value for this property
                    object val = row[colName];

                    // check for Null value and reset to null
                    if (val == DBNull.Value) val = null;


                    // A null enum column takes the conversion branch below, which sets the default.
                    if (IsPropertyEnumType(pInfo) && val != null)
                    {
                        // enums serialize/deserializ based on member name.  if the database value is an int,
                        // we need to parse rather than convert

                        // enum values are parsed based on name (case-sensative)
                        pInfo.SetValue(newEntityObj, Enum.Parse(pInfo.PropertyType, val.ToString()), null);
                    }
                    else
                    {
                        // look at the non-nullable underlying type
                        Type nnType = Nullable.GetUnderlyingType(pInfo.PropertyType) ?? pInfo.PropertyType;

                        // if property is Nullable<T> and has a value, operation will 
                        // use the Nullable<T>.Value property, otherwise it will set to null
                        // as expected
                        // for reference types / strings, conversion will simply
                        // replace existing value (set either to null or the conversion)

                        // manually convert the result to our nnType and assign to this propert
                        object convVal = val == null ? null : Convert.ChangeType(val, nnType, System.Globalization.CultureInfo.InvariantCulture);

                        // assign our value to the matching property of our entity
                        pInfo.SetValue(newEntityObj, convVal, null);
                    }

                }
            }

            return newEntityObj;
        }

        /// <summary>
        /// Gets a value indicating if the property is an enum
        /// </summary>
        private static bool IsPropertyEnumType(PropertyInfo propertyInfo)
        {
            if (propertyInfo == null)
            {
                throw new ArgumentNullException(nameof(propertyInfo));
            }

            // A Nullable<SomeEnum> property returns false here, so it takes the conversion branch
            // instead of Enum.Parse.
            return propertyInfo.PropertyType.IsEnum;
        }


        /// <summary>
        /// These values mirror the ADO type library constants and go straight to COM, so they must
        /// not be renumbered. TypeLibVar(0x40) marks the member as hidden.
        /// </summary>
        internal enum CursorTypeEnum
        {
            [TypeLibVar((short) 0x40)]
            adOpenUnspecified = -1,
            adOpenForwardOnly = 0,
            adOpenKeyset = 1,
            adOpenDynamic = 2,
            adOpenStatic = 3
        }

        internal enum DataTypeEnum
        {
            adEmpty = 0,
            adSmallInt = 2,
            adInteger = 3,
            adSingle = 4,
            adDouble = 5,
            adCurrency = 6,
            adDate = 7,
            adBSTR = 8,
            adIDispatch = 9,
            adError = 10,
            adBoolean = 11,
            adVariant = 12,
            adIUnknown = 13,
            adDecimal = 14,
            adTinyInt = 16,
            adUnsignedTinyInt = 17,
            adUnsignedSmallInt = 18,
            adUnsignedInt = 19,
            adBigInt = 20,
            adUnsignedBigInt = 21,
            adFileTime = 64,
            adGUID = 72,
            adBinary = 128,
            adChar = 129,
            adWChar = 130,
            adNumeric = 131,
            adUserDefined = 132,
            adDBDate = 133,
            adDBTime = 134,
            adDBTimeStamp = 135,
            adChapter = 136,
            adPropVariant = 138,
            adVarNumeric = 139,
            adVarChar = 200,
            adLongVarChar = 201,
            adVarWChar = 202,
            adLongVarWChar = 203,
            adVarBinary = 204,
            adLongVarBinary = 205,
            adArray = 8192
        }


        internal enum FieldAttributeEnum
        {
            [TypeLibVar((short) 0x40)]
            adFldUnspecified = -1,
            adFldMayDefer = 2,
            adFldUpdatable = 4,
            adFldUnknownUpdatable = 8,
            adFldFixed = 0x10,
            adFldIsNullable = 0x20,
            adFldMayBeNull = 0x40,
            adFldLong = 0x80,
            adFldRowID = 0x100,
            adFldRowVersion = 0x200,
            adFldCacheDeferred = 0x1000,
            adFldIsChapter = 0x2000,
            adFldNegativeScale = 0x4000,
            adFldKeyColumn = 0x8000,
            adFldIsRowURL = 0x10000,
            adFldIsDefaultStream = 0x20000,
            adFldIsCollection = 0x40000
        }

        internal enum LockTypeEnum
        {
            [TypeLibVar((short) 0x40)]
            adLockUnspecified = -1,
            adLockReadOnly = 1,
            adLockPessimistic = 2,
            adLockOptimistic = 3,
            adLockBatchOptimistic = 4
        }

    }

}
