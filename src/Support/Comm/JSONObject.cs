using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Syteto.SQLTester.Support.Comm
{
    /// <summary>
    /// Class JSONObject encapsulates JSON serialized data.
    /// </summary>
    public class JSONObject
    {
        public enum JSONValueType
        {
            NULL,
            BOOL,
            INT,
            LONG,
            DOUBLE,
            STRING,
            JSON,
            ARRAY
        }

        private bool ValueBool;
        private int ValueInt;
        private long ValueLong;
        private double ValueDouble;
        private string ValueString;
        private Dictionary<string, object> ValueDictionary;
        private IList<object> ValueArray;

        public JSONValueType ValueType = JSONValueType.NULL;
        public string ErrorMessage = null;
        public int ErrorPosition = -1;

        /// <summary>
        /// Constructor
        /// </summary>
        public JSONObject()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value">List of object</param>
        public JSONObject(IEnumerable<object> value)
        {
            ValueType = JSONValueType.ARRAY;
            ValueArray = new List<object>();
            foreach (object obj in value)
            {
                if (obj is JSONObject)
                    ValueArray.Add(obj);
                else
                {
                    // a new JSONObject containing the object will be added
                    JSONObject jo = new JSONObject();
                    jo.SetValue(obj);
                    ValueArray.Add(jo);
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value">List of object</param>
        public JSONObject(IEnumerable<JSONObject> value)
        {
            ValueType = JSONValueType.ARRAY;
            ValueArray = new List<object>();
            foreach (object obj in value)
            {
                ValueArray.Add(obj);
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value">An object</param>
        public JSONObject(object value)
        {
            SetValue(value);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="strInput">The input string to be parsed</param>
        public JSONObject(string strInput)
        {
            int endpos = 0;
            ParseString(strInput, 0, out endpos);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="date">The Date to initialize with</param>
        public JSONObject(DateTime date)
        {
            ValueType = JSONValueType.JSON;
            ValueDictionary = new Dictionary<string, object>();
            ValueDictionary.Add("y", new JSONObject(date.Year));
            ValueDictionary.Add("m", new JSONObject(date.Month));
            ValueDictionary.Add("d", new JSONObject(date.Day));
            ValueDictionary.Add("hh", new JSONObject(date.Hour));
            ValueDictionary.Add("mm", new JSONObject(date.Minute));
            ValueDictionary.Add("ss", new JSONObject(date.Second));
            ValueDictionary.Add("ms", new JSONObject(date.Millisecond));
        }

        public DateTime DateTimeValue
        {
            get
            {
                int Year = this["y"].Int;
                int Month = this["m"].Int;
                int Day = this["d"].Int;
                int Hh = this["hh"].Int;
                int Mm = this["mm"].Int;
                int Ss = this["ss"].Int;
                int Ms = this["ms"].Int;
                DateTime d = (Year > 0 && Month > 0 && Day > 0) ? new DateTime(Year, Month, Day, Hh, Mm, Ss, Ms) : DateTime.MinValue;
                return d;
            }
        }

        /// <summary>
        /// A NULL instance
        /// </summary>
        private static JSONObject NullValue = new JSONObject();

        /// <summary>
        /// Indexer used to access JSON object from dictionary by key
        /// </summary>
        /// <param name="key">The dictionary key </param>
        /// <returns>The indexed JSON object</returns>
        public JSONObject this[string key]
        {
            get
            {
                int pos = (key != null) ? key.IndexOf('.') : -1;
                if (pos >= 0)
                {
                    string key1 = key.Substring(0, pos);
                    string key2 = key.Substring(pos + 1);
                    return this[key1][key2];
                }
                else
                {
                    if (ValueType == JSONValueType.JSON && ValueDictionary != null)
                    {
                        if (ValueDictionary.ContainsKey(key))
                            return (JSONObject)ValueDictionary[key] ?? NullValue;
                    }
                }
                return NullValue;
            }
        }

        /// <summary>
        /// Indexer used to access JSON object from array by index
        /// </summary>
        /// <param name="index">The array index</param>
        /// <returns>The indexed JSON object</returns>
        public JSONObject this[int index]
        {
            get
            {
                if (ValueType == JSONValueType.ARRAY && ValueArray != null)
                {
                    if (index >= 0 && index < ValueArray.Count)
                        return (JSONObject)ValueArray[index] ?? NullValue;
                }
                return NullValue;
            }
        }

        /// <summary>
        /// Gets the value as a URL decoded string
        /// </summary>
        public string Str
        {
            get
            {
                switch (ValueType)
                {
                    case JSONValueType.NULL:
                        return null;
                    case JSONValueType.BOOL:
                        return this.ValueBool ? "true" : "false";
                    case JSONValueType.INT:
                        return this.ValueInt.ToString();
                    case JSONValueType.LONG:
                        return this.ValueLong.ToString();
                    case JSONValueType.DOUBLE:
                        return this.ValueDouble.ToString();
                    case JSONValueType.STRING:
                        return Support.Comm.Codec.URLDecode(this.ValueString);
                    case JSONValueType.JSON:
                        return "*** JSON ***";
                    case JSONValueType.ARRAY:
                        return "*** ARRAY ***";
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the value as a string without decoding
        /// </summary>
        public string StrNonDecoded
        {
            get
            {
                switch (ValueType)
                {
                    case JSONValueType.NULL:
                        return null;
                    case JSONValueType.BOOL:
                        return this.ValueBool ? "true" : "false";
                    case JSONValueType.INT:
                        return this.ValueInt.ToString();
                    case JSONValueType.LONG:
                        return this.ValueLong.ToString();
                    case JSONValueType.DOUBLE:
                        return this.ValueDouble.ToString();
                    case JSONValueType.STRING:
                        return this.ValueString;
                    case JSONValueType.JSON:
                        return "*** JSON ***";
                    case JSONValueType.ARRAY:
                        return "*** ARRAY ***";
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the serialized string value for the given key
        /// </summary>
        /// <param name="key">Dictionary key string</param>
        /// <returns>Dictionary value</returns>
        public string ValStr(string key)
        {
            return this[key].Str;
        }

        /// <summary>
        /// Gets the object serialized as int
        /// </summary>
        public int Int
        {
            get
            {
                switch (ValueType)
                {
                    case JSONValueType.NULL:
                        return 0;
                    case JSONValueType.BOOL:
                        return ValueBool ? 1 : 0;
                    case JSONValueType.INT:
                        return ValueInt;
                    case JSONValueType.LONG:
                        return (int)ValueLong;
                    case JSONValueType.DOUBLE:
                        return (int)ValueDouble;
                    case JSONValueType.STRING:
                        // try to convert the string to a number
                        int ret = 0;
                        try
                        {
                            ret = int.Parse(ValueString);
                        }
                        catch (Exception)
                        {
                        }
                        return ret;
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets the object serialized as long
        /// </summary>
        public long Long
        {
            get
            {
                switch (ValueType)
                {
                    case JSONValueType.NULL:
                        return 0;
                    case JSONValueType.BOOL:
                        return ValueBool ? 1 : 0;
                    case JSONValueType.INT:
                        return ValueInt;
                    case JSONValueType.LONG:
                        return ValueLong;
                    case JSONValueType.DOUBLE:
                        return (long)ValueDouble;
                    case JSONValueType.STRING:
                        // try to convert the string to a number
                        long ret = 0;
                        try
                        {
                            ret = long.Parse(ValueString);
                        }
                        catch (Exception)
                        {
                        }
                        return ret;
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets the serialized uint value for the given key
        /// </summary>
        /// <param name="key">Dictionary key string</param>
        /// <returns>Dictionary value</returns>
        public uint ValUInt(string key)
        {
            return this[key].UInt;
        }

        /// <summary>
        /// Gets the object serialized as uint
        /// </summary>
        public uint UInt
        {
            get
            {
                switch (ValueType)
                {
                    case JSONValueType.NULL:
                        return 0;
                    case JSONValueType.BOOL:
                        return ValueBool ? (uint)1 : (uint)0;
                    case JSONValueType.INT:
                        return (uint)ValueInt;
                    case JSONValueType.LONG:
                        return (uint)ValueLong;
                    case JSONValueType.DOUBLE:
                        return (uint)ValueDouble;
                    case JSONValueType.STRING:
                        // try to convert the string to a number
                        uint ret = 0;
                        try
                        {
                            ret = uint.Parse(ValueString);
                        }
                        catch (Exception)
                        {
                        }
                        return ret;
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets the serialized int value for the given key
        /// </summary>
        /// <param name="key">Dictionary key string</param>
        /// <returns>Dictionary value</returns>
        public int ValInt(string key)
        {
            return this[key].Int;
        }

        /// <summary>
        /// Gets the object serialized as double
        /// </summary>
        public double Double
        {
            get
            {
                switch (ValueType)
                {
                    case JSONValueType.NULL:
                        return 0;
                    case JSONValueType.BOOL:
                        return ValueBool ? 1 : 0;
                    case JSONValueType.INT:
                        return ValueInt;
                    case JSONValueType.LONG:
                        return ValueLong;
                    case JSONValueType.DOUBLE:
                        return ValueDouble;
                    case JSONValueType.STRING:
                        // try to convert the string to a number
                        double ret = 0;
                        try
                        {
                            ret = double.Parse(ValueString, CultureInfo.InvariantCulture);
                        }
                        catch (Exception)
                        {
                        }
                        return ret;
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets the serialized double value for the given key
        /// </summary>
        /// <param name="key">Dictionary key string</param>
        /// <returns>Dictionary value</returns>
        public double ValDouble(string key)
        {
            return this[key].Double;
        }

        /// <summary>
        /// Gets the object serialized as bool
        /// </summary>
        public bool Bool
        {
            get
            {
                switch (ValueType)
                {
                    case JSONValueType.NULL:
                        return false;
                    case JSONValueType.BOOL:
                        return ValueBool;
                    case JSONValueType.INT:
                        return ValueInt != 0;
                    case JSONValueType.LONG:
                        return ValueLong != 0;
                    case JSONValueType.DOUBLE:
                        return ValueDouble != 0;
                    case JSONValueType.STRING:
                        // try to convert the string to a boolean
                        if (ValueString == null)
                            return false;
                        else
                            return ValueString.Equals("true");
                }
                return false;
            }
        }

        /// <summary>
        /// Alias for ValBool
        /// </summary>
        /// <param name="key">Dictionary key string</param>
        /// <returns>Dictionary value</returns>
        public bool Is(string key)
        {
            return this[key].Bool;
        }

        /// <summary>
        /// Gets the serialized bool value for the given key
        /// </summary>
        /// <param name="key">Dictionary key string</param>
        /// <returns>Dictionary value</returns>
        public bool ValBool(string key)
        {
            return this[key].Bool;
        }


        /// <summary>
        /// Checks if the dictionary contains the key
        /// </summary>
        /// <param name="key">Dictionary key</param>
        /// <returns>True if the key is found, false otherwise</returns>
        public bool Contains(string key)
        {
            if (ValueDictionary == null)
                return false;
            return ValueDictionary.ContainsKey(key);
        }

        /// <summary>
        /// Return the underlying dictionary. If this is not a json dictionary, create a dictionary and
        /// add this object with the type.
        /// </summary>
        /// <returns>JSON Dictionary</returns>
        public Dictionary<string, object> GetDictionary()
        {
            if (ValueDictionary != null)
                return ValueDictionary;

            Dictionary<string, object> Dict = new Dictionary<string, object>();
            if (ErrorMessage == null)
            {
                switch (ValueType)
                {
                    case JSONValueType.NULL:
                        Dict.Add("NULL", null);
                        break;
                    case JSONValueType.BOOL:
                        Dict.Add("BOOL", ValueBool);
                        break;
                    case JSONValueType.INT:
                        Dict.Add("INT", ValueInt);
                        break;
                    case JSONValueType.LONG:
                        Dict.Add("LONG", ValueLong);
                        break;
                    case JSONValueType.DOUBLE:
                        Dict.Add("DOUBLE", ValueDouble);
                        break;
                    case JSONValueType.STRING:
                        Dict.Add("STRING", ValueString);
                        break;
                    case JSONValueType.ARRAY:
                        Dict.Add("ARRAY", ValueArray);
                        break;
                }
            }
            else
                Dict.Add("ERROR", "JSON Error : " + ErrorMessage + " at position " + ErrorPosition);
            return Dict;
        }

        public static IList<JSONObject> DictionaryToListJSON(IDictionary<string, string> dict)
        {
            List<JSONObject> result = new List<JSONObject>();
            if (dict != null)
            {
                foreach (KeyValuePair<string, string> kvp in dict)
                {
                    JSONObject jo = new JSONObject();
                    jo.Add("Key", kvp.Key);
                    jo.Add("Value", kvp.Value);
                    result.Add(jo);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the underlying array. If this is not a json array, create an array and
        /// add this object with the type.
        /// </summary>
        /// <returns>JSON Array</returns>
        public IList<object> GetList()
        {
            if (ValueArray != null)
                return ValueArray;

            List<object> Arr = new List<object>();
            if (ErrorMessage == null)
            {
                switch (ValueType)
                {
                    case JSONValueType.NULL:
                        break;
                    case JSONValueType.BOOL:
                        Arr.Add(ValueBool);
                        break;
                    case JSONValueType.INT:
                        Arr.Add(ValueInt);
                        break;
                    case JSONValueType.LONG:
                        Arr.Add(ValueLong);
                        break;
                    case JSONValueType.DOUBLE:
                        Arr.Add(ValueDouble);
                        break;
                    case JSONValueType.STRING:
                        Arr.Add(ValueString);
                        break;
                    case JSONValueType.ARRAY:
                        Arr.Add(ValueArray);
                        break;
                }
            }
            else
                Arr.Add("JSON Error : " + ErrorMessage + " at position " + ErrorPosition);
            return Arr;
        }

        /// <summary>
        /// Parses an input string into this object
        /// </summary>
        /// <param name="strInput">The input string</param>
        /// <param name="pos">The starting position</param>
        /// <param name="endpos">The position after the parsed value</param>

        private void ParseString(string strInput, int pos, out int endpos)
        {
            endpos = pos;

            if (strInput == null || pos >= strInput.Length)
            {
                ValueType = JSONValueType.NULL;
                return;
            }

            bool valueParsed = false;

            if (strInput[pos] == '[')
            {
                ParseArray(strInput, pos, out endpos);
                valueParsed = true;
            }
            else if (strInput[pos] == '"')
            {
                ParseStringValue(strInput, pos, out endpos);
                valueParsed = true;
            }
            else if (strInput[pos] == '{')
            {
                ParseDictionary(strInput, pos, out endpos);
                valueParsed = true;
            }

            //Unquoted key value pair
            if (!valueParsed)
            {
                string strValue = "";

                while (pos < strInput.Length && "}],".IndexOf(strInput[pos]) < 0)
                    strValue += strInput[pos++];
                // Spaces and line breaks before the next , } or ] are not part of the value.
                strValue = strValue.TrimEnd();

                if (strValue.Equals("true"))
                {
                    ValueType = JSONValueType.BOOL;
                    ValueBool = true;
                }
                else if (strValue.Equals("false"))
                {
                    ValueType = JSONValueType.BOOL;
                    ValueBool = false;
                }
                else if (IsNumeric(strValue))
                {
                    if (strValue.IndexOf('.') >= 0)
                    {
                        ValueType = JSONValueType.DOUBLE;
                        ValueDouble = 0;
                        try
                        {
                            ValueDouble = double.Parse(strValue, CultureInfo.InvariantCulture);
                        }
                        catch (Exception)
                        {

                        }
                    }
                    else
                    {
                        ValueType = JSONValueType.INT;
                        ValueInt = 0;
                        try
                        {
                            ValueInt = int.Parse(strValue);
                        }
                        catch (Exception)
                        {
                            // Beyond the int range the number is kept as a long.
                            if (long.TryParse(strValue, out ValueLong))
                                ValueType = JSONValueType.LONG;
                        }
                    }
                }
                else if (string.Equals("null", strValue, StringComparison.InvariantCultureIgnoreCase))
                {
                    ValueType = JSONValueType.NULL;
                    ValueString = null;
                }
                else
                {
                    ValueType = JSONValueType.STRING;
                    ValueString = strValue;
                }
                endpos = pos;
            }

            if (ErrorMessage != null)
            {
                ValueType = JSONValueType.STRING;
                ValueString = "JSON Error : " + ErrorMessage + " at position " + ErrorPosition;
                ValueDictionary = null;
                ValueArray = null;
            }
        }

        private bool IsNumeric(string str)
        {
            if (str != null && str.Length > 0)
            {
                bool ret = true;

                for (int i = 0; ret && i < str.Length; i++)
                    ret = "+-.0123456789".IndexOf(str[i]) >= 0;
                return ret;
            }

            return false;
        }

        private void ParseStringValue(string strInput, int pos, out int endpos)
        {
            pos++;  // Skip the "

            ValueType = JSONValueType.STRING;
            ValueString = "";
            while (pos < strInput.Length && strInput[pos] != '"')
            {
                char ch = strInput[pos++];
                if (ch == '\\' && pos < strInput.Length)
                {
                    ch = strInput[pos++];
                    // \uXXXX, as ExportString writes control characters, and the one-letter escapes.
                    int code;
                    if (ch == 'u' && pos + 4 <= strInput.Length
                        && int.TryParse(strInput.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                    {
                        ch = (char)code;
                        pos += 4;
                    }
                    else if ("bfnrt".IndexOf(ch) >= 0)
                        ch = "\b\f\n\r\t"["bfnrt".IndexOf(ch)];
                    ValueString = ValueString + ch;
                }
                else
                {
                    ValueString = ValueString + ch;
                }
            }
            // Skip closing "
            if (pos < strInput.Length)
                pos++;
            endpos = pos;
        }

        private void ParseDictionary(string strInput, int pos, out int endpos)
        {
            pos++;  // Skip the {

            ValueType = JSONValueType.JSON;
            ValueDictionary = new Dictionary<string, object>();
            while (pos < strInput.Length && strInput[pos] != '}')
            {
                // Skip any whites or "
                while (pos < strInput.Length && "\r\n ".IndexOf(strInput[pos]) >= 0)
                    pos++;
                string strKey = "";
                if (pos < strInput.Length && strInput[pos] == '"')
                    pos++;
                while (pos < strInput.Length && "\":\r\n ".IndexOf(strInput[pos]) < 0)
                    strKey += strInput[pos++];
                if (pos < strInput.Length && strInput[pos] == '"')
                    pos++;
                while (pos < strInput.Length && "\r\n ".IndexOf(strInput[pos]) >= 0)
                    pos++;
                if (pos < strInput.Length && strInput[pos] == ':')
                    pos++;
                else
                {
                    ERROR("Expected :", pos);
                    endpos = pos;
                    return;
                }

                // Skip any whites or "
                while (pos < strInput.Length && "\r\n ".IndexOf(strInput[pos]) >= 0)
                    pos++;

                JSONObject objValue = new JSONObject();
                int valuePos = pos;
                objValue.ParseString(strInput, pos, out valuePos);
                pos = valuePos;
                if (objValue.ErrorMessage != null)
                {
                    ERROR(objValue.ErrorMessage, objValue.ErrorPosition);
                    endpos = pos;
                    return;
                }
                ValueDictionary.Add(strKey, objValue);

                if (pos < strInput.Length && strInput[pos] == ',')
                    pos++;

                // Skip any whites or "
                while (pos < strInput.Length && "\r\n ".IndexOf(strInput[pos]) >= 0)
                    pos++;
            }
            // Skip any whites or "
            while (pos < strInput.Length && "\r\n ".IndexOf(strInput[pos]) >= 0)
                pos++;

            if (pos < strInput.Length && strInput[pos] == '}')
                pos++;
            else
                ERROR("Expected }", pos);
            endpos = pos;
        }

        private void ParseArray(string strInput, int pos, out int endpos)
        {
            pos++; // Skip the [
            while (pos < strInput.Length && "\r\n ".IndexOf(strInput[pos]) >= 0)
                pos++;

            ValueType = JSONValueType.ARRAY;
            ValueArray = new List<object>();
            while (pos < strInput.Length && strInput[pos] != ']')
            {
                JSONObject obj = new JSONObject();
                int valuePos = pos;
                obj.ParseString(strInput, pos, out valuePos);
                pos = valuePos;
                if (obj.ErrorMessage != null)
                {
                    ERROR(obj.ErrorMessage, obj.ErrorPosition);
                    endpos = pos;
                    return;
                }
                ValueArray.Add(obj);

                while (pos < strInput.Length && "\r\n ".IndexOf(strInput[pos]) >= 0)
                    pos++;

                if (pos < strInput.Length && strInput[pos] == ',')
                    pos++;
                while (pos < strInput.Length && "\r\n ".IndexOf(strInput[pos]) >= 0)
                    pos++;
            }

            while (pos < strInput.Length && "\r\n ".IndexOf(strInput[pos]) >= 0)
                pos++;
            if (pos < strInput.Length && strInput[pos] == ']')
                pos++;
            else
                ERROR("Expected ']'", pos);
            endpos =  pos;
        }

        /// <summary>
        /// Indicates parse error condition
        /// </summary>
        /// <param name="strMessage">Error message</param>
        /// <param name="pos">Position</param>
        private void ERROR(string strMessage, int pos)
        {
            ErrorMessage = strMessage;
            ErrorPosition = pos;
        }

        /// <summary>
        /// Sets the underlying object as string
        /// </summary>
        /// <param name="value">String value</param>
        public void SetValue(string value)
        {
            ValueType = JSONValueType.STRING;
            ValueString = value;
            ValueDictionary = null;
            ValueArray = null;
        }

        /// <summary>
        /// Sets the underlying object as an bool
        /// </summary>
        /// <param name="value">Bool value</param>
        public void SetValue(bool value)
        {
            ValueType = JSONValueType.BOOL;
            ValueBool = value;
            ValueString = null;
            ValueDictionary = null;
            ValueArray = null;
        }

        /// <summary>
        /// Sets the underlying object as an int
        /// </summary>
        /// <param name="value">Int value</param>
        public void SetValue(int value)
        {
            ValueType = JSONValueType.INT;
            ValueInt = value;
            ValueString = null;
            ValueDictionary = null;
            ValueArray = null;
        }

        /// <summary>
        /// Sets the underlying object as a long
        /// </summary>
        /// <param name="value">Long value</param>
        public void SetValue(long value)
        {
            ValueType = JSONValueType.LONG;
            ValueInt = 0;
            ValueLong = value;
            ValueString = null;
            ValueDictionary = null;
            ValueArray = null;
        }

        /// <summary>
        /// Sets the underlying object as a double
        /// </summary>
        /// <param name="value">Double value</param>
        public void SetValue(double value)
        {
            ValueType = JSONValueType.DOUBLE;
            ValueDouble = value;
            ValueString = null;
            ValueDictionary = null;
            ValueArray = null;
        }

        /// <summary>
        /// Sets the underlying object based on the type of the value passed (supported types : string, int, long, double, bool, enumeration)
        /// </summary>
        /// <param name="value">Object value</param>
        public void SetValue(object value)
        {
            if (value is string)
                SetValue((string)value);
            else if (value is double)
                SetValue((double)value);
            else if (value is int)
                SetValue((int)value);
            else if (value is long)
                SetValue((long)value);
            else if (value is bool)
                SetValue((bool)value);
            else if (value is System.Collections.IEnumerable)
            {
                System.Collections.IEnumerable valueList = value as System.Collections.IEnumerable;
                ValueType = JSONValueType.ARRAY;
                ValueArray = new List<object>();
                foreach (object val in valueList)
                {
                    ValueArray.Add(new JSONObject(val));
                }
            }
            else
            {
                ValueType = JSONValueType.NULL;
                ValueString = null;
                ValueDictionary = null;
                ValueArray = null;
            }
        }

        /// <summary>
        /// Gets the value of the underlying object
        /// </summary>
        /// <returns>Object value</returns>
        public object GetValue()
        {
            switch (ValueType)
            {
                case JSONValueType.BOOL:
                    return Bool;
                case JSONValueType.INT:
                    return Int;
                case JSONValueType.LONG:
                    return Long;
                case JSONValueType.DOUBLE:
                    return Double;
                case JSONValueType.STRING:
                    return Str;
            }
            return null;
        }

        /// <summary>
        /// Adds a new child JSON object to this json object.
        /// Each json object can be either a json dictionary, or a json array.
        /// A NULL object becomes a json dictionary. For a json dictionary the value is stored
        /// under the key (a dotted key creates nested dictionaries); for a json array the value is appended.
        /// </summary>
        /// <param name="key">String key</param>
        /// <param name="value">The JSONObject to be added</param>
        public void Add(string key, JSONObject value)
        {
            if (ValueType == JSONValueType.NULL)
                ValueType = JSONValueType.JSON;

            switch (ValueType)
            {
                case JSONValueType.JSON:
                    if (ValueDictionary == null)
                        ValueDictionary = new Dictionary<string, object>();
                    {
                        int pos = (key != null) ? key.IndexOf('.') : -1;
                        if (pos >= 0)
                        {
                            string key1 = key.Substring(0, pos);
                            string key2 = key.Substring(pos + 1);
                            if (!ValueDictionary.ContainsKey(key1))
                                ValueDictionary.Add(key1, new JSONObject());
                            ((JSONObject)ValueDictionary[key1]).Add(key2, value);
                        }
                        else
                        {
                            if (ValueDictionary.ContainsKey(key))
                                ValueDictionary[key] = value;
                            else
                                ValueDictionary.Add(key, value);
                        }
                    }
                    break;
                case JSONValueType.ARRAY:
                    if (ValueArray == null)
                        ValueArray = new List<object>();
                    ValueArray.Add(value);
                    break;
            }
        }

        /// <summary>
        /// Adds a JSON object by specifying a key and an enumerable collection. The collection can be a list of objects.
        /// Generic Enumerable is used for its ability to work with Any collection.
        /// </summary>
        /// <param name="key">Dictionary Key</param>
        /// <param name="value">Array of objects</param>
        public void Add(string key, IList<Object> value)
        {
            JSONObject jsonValue = new JSONObject(value);
            Add(key, jsonValue);
        }

        /// <summary>
        /// Adds a JSON object by specifying a key and an enumerable collection. The collection can be a list of JSONObjects.
        /// Generic Enumerable is used for its ability to work with Any collection.
        /// </summary>
        /// <param name="key">Dictionary Key</param>
        /// <param name="value">Array of objects</param>
        public void Add(string key, IEnumerable<JSONObject> value)
        {
            JSONObject jsonValue = new JSONObject(value);
            Add(key, jsonValue);
        }

        /// <summary>
        /// Adds a JSON object by specifying a key and an string collection
        /// </summary>
        /// <param name="key">Dictionary Key</param>
        /// <param name="value">Array of strings</param>
        public void Add(string key, IEnumerable<string> value)
        {
            if (value != null)
            {
                List<JSONObject> jsonList = new List<JSONObject>();
                foreach (var s in value)
                {
                    JSONObject jsonObj = new JSONObject((object)s);
                    jsonList.Add(jsonObj);
                }
                Add(key, jsonList);
            }
            else
                Add(key, (JSONObject)null);
        }

        /// <summary>
        /// Adds a JSON object by specifying a key and an int collection
        /// </summary>
        /// <param name="key">Dictionary Key</param>
        /// <param name="value">Array of ints</param>
        public void Add(string key, IEnumerable<int> value)
        {
            if (value != null)
            {
                List<JSONObject> jsonList = new List<JSONObject>();
                foreach (var i in value)
                {
                    JSONObject jsonObj = new JSONObject(i);
                    jsonList.Add(jsonObj);
                }
                Add(key, jsonList);
            }
            else
                Add(key, (JSONObject)null);
        }

        /// <summary>
        /// Adds a JSON object by specifying a key and a string value
        /// </summary>
        /// <param name="key">Dictionary Key</param>
        /// <param name="value">The string object</param>
        public void Add(string key, string value)
        {
            JSONObject jsonValue = new JSONObject();
            jsonValue.SetValue(value);
            Add(key, jsonValue);
        }

        /// <summary>
        /// Adds a JSON object by specifying a key and an int value
        /// </summary>
        /// <param name="key">Dictionary Key</param>
        /// <param name="value">The int object</param>
        public void Add(string key, int value)
        {
            JSONObject jsonValue = new JSONObject(value);
            Add(key, jsonValue);
        }


        public void Add(string key, int? value)
        {
            if (!value.HasValue)
            {
                JSONObject jsonValue = new JSONObject();
                jsonValue.ValueType = JSONValueType.NULL;
                Add(key, jsonValue);
            }
            else
                Add(key, value.Value);
        }

        /// <summary>
        /// Adds a JSON object by specifying a key and an long value
        /// </summary>
        /// <param name="key">Dictionary Key</param>
        /// <param name="value">The long object</param>
        public void Add(string key, long value)
        {
            JSONObject jsonValue = new JSONObject(value);
            Add(key, jsonValue);
        }

        public void Add(string key, long? value)
        {
            if (!value.HasValue)
            {
                JSONObject jsonValue = new JSONObject();
                jsonValue.ValueType = JSONValueType.NULL;
                Add(key, jsonValue);
            }
            else
                Add(key, value.Value);
        }

        /// <summary>
        /// Adds a JSON object by specifying a key and an bool value
        /// </summary>
        /// <param name="key">Dictionary Key</param>
        /// <param name="value">The bool object</param>
        public void Add(string key, bool value)
        {
            JSONObject jsonValue = new JSONObject(value);
            Add(key, jsonValue);
        }

        /// <summary>
        /// Adds a JSON object by specifying a key and an double value
        /// </summary>
        /// <param name="key">Dictionary Key</param>
        /// <param name="value">The double object</param>
        public void Add(string key, double value)
        {
            JSONObject jsonValue = new JSONObject(value);
            Add(key, jsonValue);
        }

        /// <summary>
        /// Adds a JSON object by specifying a key and a Date
        /// </summary>
        /// <param name="key">Date Key</param>
        /// <param name="value">The Date object</param>
        public void Add(string key, DateTime value)
        {
            JSONObject jsonValue = new JSONObject(value);
            Add(key, jsonValue);
        }

        /// <summary>
        /// Update the contents of the calling object with new values. The function
        /// can work only if the calling dictionary is a dictionary, and the newValues object
        /// is also a dictionary. In all other cases the object is simply set to the
        /// new value returned from the newValues object.
        /// 
        /// The updating algorithm goes as such: If the key already exists, the value is replaced with
        /// the new value. If the key does not exist, the key value is added to the dictionary. 
        /// </summary>
        /// <param name="newValues">New value</param>
        public void Update(JSONObject newValues)
        {
            if (newValues.ValueType == JSONValueType.JSON)
            {
                {
                    if (ValueType != JSONValueType.JSON)
                    {
                        ValueType = JSONValueType.JSON;
                        ValueDictionary = new Dictionary<string, object>();
                    }
                    foreach (KeyValuePair<string, object> kvp in newValues.ValueDictionary)
                    {
                        if (ValueDictionary.ContainsKey(kvp.Key))
                            ((JSONObject)ValueDictionary[kvp.Key]).Update(((JSONObject)kvp.Value));
                        else
                            ValueDictionary.Add(kvp.Key, kvp.Value);
                    }
                }
            }
            else if (newValues.ValueType == JSONValueType.ARRAY)
            {
                ValueType = JSONValueType.ARRAY;
                ValueArray = newValues.ValueArray;
                ValueString = null;
                ValueDictionary = null;
            }
            else if (newValues.ValueType == JSONValueType.STRING)
                SetValue(newValues.ValueString); // as stored, not URL decoded
            else
                SetValue(newValues.GetValue());
        }

        /// <summary>
        ///  Generates a string representation of the JSON object
        /// </summary>
        /// <returns>String representation of the object</returns>
        public override string ToString()
        {
            switch (ValueType)
            {
                case JSONValueType.NULL:
                    return "null";
                case JSONValueType.BOOL:
                    return this.ValueBool ? "true" : "false";
                case JSONValueType.INT:
                    return this.ValueInt.ToString();
                case JSONValueType.LONG:
                    return this.ValueLong.ToString();
                case JSONValueType.DOUBLE:
                    return this.ValueDouble.ToString(CultureInfo.InvariantCulture);
                case JSONValueType.STRING:
                    if (ValueString != null)
                        return "\"" + ExportString(this.ValueString) + "\"";
                    return "null";
                case JSONValueType.JSON:
                    return GenerateStringFromDictionary();
                case JSONValueType.ARRAY:
                    return GenerateStringFromArray();
            }
            return null;
        }

        /// <summary>
        /// Converts the string to a JSON string
        /// </summary>
        /// <param name="str">String to be converted</param>
        /// <returns>A JSON string</returns>
        public static string ExportString(string str)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < str.Length; i++)
            {
                if (Char.IsControl(str[i]))
                    sb.Append(String.Format("\\u{0:X4}", (int)str[i]));
                else if (str[i] == '\\')
                    sb.Append("\\\\");
                else if (str[i] == '\"')
                    sb.Append("\\\"");
                else
                    sb.Append(str[i]);
            }
            return sb.ToString();
        }

        private string GenerateStringFromDictionary()
        {
            if (ValueDictionary == null || ValueDictionary.Count <= 0)
                return "{}";

            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> valPair in ValueDictionary)
            {
                if (sb.Length > 0) // a , must be added
                    sb.Append(',');
                else
                    sb.Append('{');

                sb.Append(String.Format("\"{0}\"", valPair.Key));

                sb.Append(':');

                if (valPair.Value != null)
                {
                    JSONObject jsonObj = (JSONObject)valPair.Value;
                    sb.Append(jsonObj.ToString());
                }
                else
                    sb.Append("null");
            }
            sb.Append('}');
            return sb.ToString();
        }

        private string GenerateStringFromArray()
        {
            if (ValueArray == null || ValueArray.Count < 0)
                return "null";

            StringBuilder sb = new StringBuilder();
            sb.Append('[');
            bool first = true;
            foreach (object obj in ValueArray)
            {
                if (!first)
                    sb.Append(',');

                if (obj != null)
                {
                    JSONObject jsonObj = (JSONObject)obj;
                    sb.Append(jsonObj.ToString());
                }
                else
                    sb.Append("null");
                first = false;
            }
            sb.Append(']');
            return sb.ToString();
        }

        /// <summary>
        /// Generates an error according to JSON format
        /// </summary>
        /// <param name="error">The error string. Normally "ERROR"</param>
        /// <returns>JSON formatted error</returns>
        public static string Error(string error)
        {
            JSONObject jsonObj = new JSONObject();
            jsonObj.Add("ERROR", error);
            return jsonObj.ToString();
        }

        /// <summary>
        /// Generates an error according to JSON format
        /// </summary>
        /// <param name="error">A JSON error containing error type in "Type" and error message in
        /// "Message"</param>
        /// <returns>JSON formatted error</returns>
        public static string Error(JSONObject error)
        {
            JSONObject jsonObj = new JSONObject();
            jsonObj.Add("ERROR", error);
            return jsonObj.ToString();
        }

        /// <summary>
        /// Creates an error message
        /// </summary>
        /// <param name="type">Type of the error</param>
        /// <param name="message">Detailed message of the error</param>
        /// <returns>JSON string which represents the error</returns>
        public static string Error(string type, string message)
        {
            JSONObject err = new JSONObject();
            err.Add("Type", type);
            err.Add("Message", message);
            JSONObject jsonObj = new JSONObject();
            jsonObj.Add("ERROR", err);
            return jsonObj.ToString();
        }

        public static string OK
        {
            get
            {
                JSONObject jsonObj = new JSONObject();
                jsonObj.Add("OK", true);
                return jsonObj.ToString();
            }
        }

        public static string Empty
        {
            get
            {
                return "{}";
            }
        }

    }
}
