/*
 * Turns a field-calculator operation name, a target column and either a second column or an input
 * string into a reusable delegate that is applied row by row. All parsing, validation and
 * compilation of the input happens once, while the delegate is built, so bad input throws before
 * any row is touched. The arithmetic operations are first reduced to a binary or unary double
 * function and then wrapped in a shared shell that skips null values. The string, copy, random,
 * join and expression operations each build their own delegate. Every delegate writes its result
 * into the target column, converted to that column's type, and returns whether it assigned the
 * column.
 */
using System;
using System.Data;
using System.Globalization;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Helpers.Expressions;

namespace QUARONEX.LibViewer.Helpers
{
    public static class FieldCalculator
    {
        /// <summary>
        /// Returns a delegate that updates one row and reports true when it assigned the target
        /// column and false when it left the row alone. Operations are told apart by comparing with
        /// the localized strings in ResLibViewerStrings. A name that matches none of them throws
        /// "Unknown operator".
        /// </summary>
        public static Func<FeatureRow, bool> CreateFieldCalculatorAction(string operation, DataColumn field, DataColumn otherField,
            string inputString, FeatureLayer featureLayer, MapViewerManager main)
        {
            if (field == null)
            {
                throw new Exception("Field cannot be NULL");
            }
            // The arithmetic operations become a plain double function here. Whichever of binaryOp
            // or unaryOp is non-null decides the numeric branch taken below.
            Func<double, double, double> binaryOp = null;
            if (operation == ResLibViewerStrings.Add)
                binaryOp = (a, b) => { return a + b; };
            else if (operation == ResLibViewerStrings.Subtract)
                binaryOp = (a, b) => { return a - b; };
            else if (operation == ResLibViewerStrings.Multiply)
                binaryOp = (a, b) => { return a * b; };
            else if (operation == ResLibViewerStrings.Divide)
                binaryOp = (a, b) => { return a / b; };
            else if (operation == ResLibViewerStrings.Power_Of)
                binaryOp = Math.Pow;
            else if (operation == ResLibViewerStrings.Modulo)
                binaryOp = (a, b) => { return a % b; };

            // Cube root mirrors negative inputs, because Math.Pow with a negative base and a
            // fractional exponent returns NaN. For example, -8 gives -(8^(1/3)) = -2.
            Func<double, double> unaryOp = null;
            if (operation == ResLibViewerStrings.Round)
            {
                // The input is the number of decimal places and is parsed once. Midpoints round
                // away from zero, so with 0 places 2.5 becomes 3 and -2.5 becomes -3, where the
                // default to-even rounding would give 2 and -2.
                int inputInt = int.Parse(inputString);
                unaryOp = (a) => { return Math.Round(a, inputInt, MidpointRounding.AwayFromZero); };
            }
            else if (operation == ResLibViewerStrings.Square_root)
                unaryOp = Math.Sqrt;
            else if (operation == ResLibViewerStrings.Cube_root)
                unaryOp = (a) => { return a < 0 ? -Math.Pow(-a, 1 / 3d) : Math.Pow(a, 1 / 3d); };
            else if (operation == ResLibViewerStrings.Inverse)
                unaryOp = (a) => { return 1d / a; };
            else if (operation == ResLibViewerStrings.Absolute_Value)
                unaryOp = Math.Abs;

            Func<FeatureRow, bool> result_Action;
            if (binaryOp != null)
            {
                // With a second column, both values must be non-null or the row is skipped. The
                // double result goes through Convert.ChangeType into the column type, so on an
                // integer column 7 / 2 = 3.5 is stored as 4, because Convert rounds half to even.
                if (otherField != null)
                {
                    result_Action = r =>
                    {
                        if (!r.IsNull(field) && !r.IsNull(otherField))
                        {
                            double a = Convert.ToDouble(r[field], CultureInfo.InvariantCulture);
                            double b = Convert.ToDouble(r[otherField], CultureInfo.InvariantCulture);
                            r[field] = Convert.ChangeType(binaryOp(a, b), field.DataType, CultureInfo.InvariantCulture);
                            return true;
                        }
                        return false;
                    };
                }
                else
                {
                    // Without a second column, the input string is the constant right-hand
                    // operand. It is parsed once here, so an unparsable string throws now rather
                    // than on each row.
                    double inputDouble = double.Parse(inputString);
                    result_Action = r =>
                    {
                        if (!r.IsNull(field))
                        {
                            double a = Convert.ToDouble(r[field], CultureInfo.InvariantCulture);
                            r[field] = Convert.ChangeType(binaryOp(a, inputDouble), field.DataType, CultureInfo.InvariantCulture);
                            return true;
                        }
                        return false;
                    };
                }
            }
            else if (unaryOp != null)
            {
                result_Action = r =>
                {
                    if (!r.IsNull(field))
                    {
                        double a = Convert.ToDouble(r[field], CultureInfo.InvariantCulture);
                        r[field] = Convert.ChangeType(unaryOp(a), field.DataType, CultureInfo.InvariantCulture);
                        return true;
                    }
                    return false;
                };
            }
            else if (operation == ResLibViewerStrings.Copy_From)
            {
                // A numeric source copied into a DateTime column is read as a possibly fractional
                // count of days after midnight, 1 January 2000 UTC. A value of 1.5 gives 2 January
                // 2000 at noon.
                if (field.DataType == typeof(DateTime) && otherField.DataType.IsNumericType())
                {
                    result_Action = r =>
                    {
                        r[field] = r.IsNull(otherField) ? DBNull.Value :
                                    new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddDays(Convert.ToDouble(r[otherField], CultureInfo.InvariantCulture));
                        return true;
                    };
                }
                else
                {
                    // Any other pair of types is converted by Convert.ChangeType. A null source
                    // clears the target, and both copy delegates report true for every row.
                    result_Action = r =>
                    {
                        r[field] = r.IsNull(otherField) ? DBNull.Value : Convert.ChangeType(r[otherField], field.DataType, CultureInfo.InvariantCulture);
                        return true;
                    };
                }
            }
            else if (operation == ResLibViewerStrings.Set_To)
            {
                // An empty or null input clears the column on every row. Otherwise the string is
                // converted to the column type once, and the same object is assigned to each row.
                object inputObject = DBNull.Value;
                if (!string.IsNullOrEmpty(inputString))
                {
                    inputObject = Convert.ChangeType(inputString, field.DataType) ?? DBNull.Value;
                }
                result_Action = r =>
                {
                    r[field] = inputObject;
                    return true;
                };
            }
            else if (operation == ResLibViewerStrings.Add_String)
            {
                // Appending treats a null target as empty, so the result is never null. The second
                // column's value is formatted with the invariant culture.
                if (otherField != null)
                {
                    result_Action = r =>
                    {
                        string s1 = r.IsNull(field) ? string.Empty : r.Field<string>(field);
                        string s2 = r.IsNull(otherField) ? string.Empty : Convert.ToString(r[otherField], CultureInfo.InvariantCulture);
                        r[field] = s1 + s2;
                        return true;
                    };
                }
                else
                {
                    result_Action = r =>
                    {
                        string s1 = r.IsNull(field) ? string.Empty : r.Field<string>(field);
                        r[field] = s1 + inputString;
                        return true;
                    };
                }
            }
            else if (operation == ResLibViewerStrings.Sub_String)
            {
                // Input is "start" or "start,length", and empty entries are dropped. Anything
                // other than one or two numbers throws, as does a length below 1. A negative start
                // counts back from the end of the text.
                string[] strings = inputString.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (strings.Length < 1 || strings.Length > 2)
                {
                    throw new Exception();
                }
                int strStartIdx = int.Parse(strings[0]);

                if (strings.Length == 1)
                {
                    result_Action = r =>
                    {
                        if (!r.IsNull(field))
                        {
                            string s1 = r.Field<string>(field);
                            int idx = strStartIdx;
                            // A start at or past the end yields an empty string. On "hello", a
                            // start of 2 gives "llo", and -3 becomes index 2 and also gives "llo".
                            // A start of -9 is clamped to 0 and gives the whole string.
                            if (idx >= s1.Length)
                            {
                                r[field] = string.Empty;
                                return true;
                            }
                            if (idx < 0)
                            {
                                idx = s1.Length + idx;
                                if (idx < 0)
                                {
                                    idx = 0;
                                }
                            }
                            r[field] = s1.Substring(idx);
                            return true;
                        }
                        return false;
                    };
                }
                else
                {
                    int subStrLength = int.Parse(strings[1]);
                    if (subStrLength < 1)
                    {
                        throw new Exception();
                    }
                    result_Action = r =>
                    {
                        if (!r.IsNull(field))
                        {
                            string s1 = r.Field<string>(field);
                            int idx = strStartIdx;
                            if (idx >= s1.Length)
                            {
                                r[field] = string.Empty;
                                return true;
                            }
                            int len = subStrLength;
                            // When a negative start reaches before the first character, the part
                            // of the window outside the text is cut off. On "hello" with "-7,3"
                            // the index becomes -2, the length 1, and the result is "h". With
                            // "-9,3" the length falls to -1, so the result is empty.
                            if (idx < 0)
                            {
                                idx = s1.Length + idx;
                                if (idx < 0)
                                {
                                    len = len + idx; //reduce length by amount outside of the string
                                    idx = 0;
                                }
                            }
                            if (len < 1)
                            {
                                r[field] = string.Empty;
                                return true;
                            }
                            // The length is capped at the characters remaining, so "1,10" on
                            // "hello" gives "ello" instead of making Substring throw.
                            len = Math.Min(len, s1.Length - idx);

                            r[field] = s1.Substring(idx, len);
                            return true;
                        }
                        return false;
                    };
                }
            }
            else if (operation == ResLibViewerStrings.Replace)
            {
                // The expected input is two double-quoted strings separated by a comma. Escaped
                // backslashes and quotes are swapped for placeholders before splitting on quotes
                // and restored afterwards. So "x\"y","z" splits into "", x&quot;y, ",", z and "",
                // which yields the old value x"y and the new value z. Any split other than five
                // parts with blank ends and a lone comma in the middle throws "Syntax Error".
                string input2 = inputString.Replace(@"\\", "%5C").Replace("\\\"", "&quot;");
                string[] strings = input2.Split('"');
                if (strings.Length == 5 && string.IsNullOrWhiteSpace(strings[0]) && string.IsNullOrWhiteSpace(strings[4]) &&
                    strings[2].Trim() == ",")
                {
                    string oldVal = strings[1].Replace("%5C", @"\").Replace("&quot;", "\"");
                    string newVal = strings[3].Replace("%5C", @"\").Replace("&quot;", "\"");

                    result_Action = r =>
                    {
                        if (!r.IsNull(field))
                        {
                            string s1 = r.Field<string>(field);
                            string s2 = s1.Replace(oldVal, newVal);
                            // Only rows whose text actually changed are written and reported as
                            // true.
                            if (s1 != s2)
                            {
                                r[field] = s2;
                                return true;
                            }
                        }
                        return false;
                    };
                }
                else
                {
                    throw new Exception("Syntax Error");
                }
            }
            else if (operation == ResLibViewerStrings.Random_Number)
            {
                // generate random numbers from 0 to 'inputDouble'
                var random = MiscHelpers.CreateNewRandom();
                // The input is the exclusive upper bound and is parsed once. Each row gets
                // NextDouble scaled into [0, input) and then converted to the column type, so on
                // an integer column rounding can produce the bound itself, for example 9.7
                // becoming 10.
                double inputDouble = double.Parse(inputString);
                result_Action = r =>
                {
                    double val = random.NextDouble() * inputDouble;
                    r[field] = Convert.ChangeType(val, field.DataType, CultureInfo.InvariantCulture);
                    return true;
                };
            }
            else if (operation == ResLibViewerStrings.Joined_Value)
            {
                // time_stamp; field; joined layer; joined layer (sub) category; joined layer field
                string[] parameters = inputString.Split(';');
                // The input must have exactly four semicolon-separated parts. The first part names
                // a column of the row. That column's value, the other three trimmed parts and the
                // current target value are passed to GetJoinedValue. The helper is initialized
                // once with the layer and two empty column lists.
                if (parameters.Length == 4)
                {
                    var joinedFeatureValuesHelper = new GenericFieldCalculatorExpression<FeatureRow, FeatureRow, DataColumn>();
                    joinedFeatureValuesHelper.Initialize(featureLayer, new UniqueList<DataColumn>(), new UniqueList<DataColumn>());
                    result_Action = r =>
                    {
                        object val = joinedFeatureValuesHelper.GetJoinedValue(r[parameters[0].Trim()], parameters[1].Trim(), parameters[2].Trim(), parameters[3].Trim(), r[field]);
                        if (val != DBNull.Value)
                        {
                            val = Convert.ChangeType(val, field.DataType, CultureInfo.InvariantCulture);
                        }
                        // The row is written only when the value differs from the current one. An
                        // empty string is not written over a null, so rows that stay blank report
                        // false.
                        if (!val.Equals(r[field]) && (!val.Equals("") || !r.IsNull(field)))
                        {
                            r[field] = val;
                            return true;
                        }
                        return false;
                    };
                }
                else
                {
                    throw new Exception("wrong input syntax");
                }
            }
            else if (operation == ResLibViewerStrings.Expression)
            {
                // The expression is compiled once against the layer, so a syntax error throws
                // here, and each row only evaluates it.
                var dataExpression = GenericFieldCalculatorExpressionHelper.CompileFeatureRowExpression<GenericFieldCalculatorExpression<FeatureRow, FeatureRow, DataColumn>, FeatureRow, FeatureRow, DataColumn>(inputString, featureLayer, true);
                result_Action = r =>
                {
                    object val = dataExpression.GetValue(r) ?? DBNull.Value;
                    if (val != r)
                    {
                        // A NaN result and a null result both clear the column. Other values are
                        // converted to the column type. A DateTime with a known Kind is then
                        // shifted to match the column's DateTimeMode, while Unspecified values and
                        // other modes are stored as they come.
                        if (val is double dVal && double.IsNaN(dVal))
                        {
                            val = DBNull.Value;
                        }
                        else if (val != DBNull.Value)
                        {
                            val = Convert.ChangeType(val, field.DataType, CultureInfo.InvariantCulture);
                            if (field.DataType == typeof(DateTime) && ((DateTime) val).Kind != DateTimeKind.Unspecified)
                            {
                                if (field.DateTimeMode == DataSetDateTime.Utc)
                                {
                                    val = ((DateTime) val).ToUniversalTime();
                                }
                                else if (field.DateTimeMode == DataSetDateTime.Local)
                                {
                                    val = ((DateTime) val).ToLocalTime();
                                }
                            }
                        }
                        if (!val.Equals(r[field]) && (!val.Equals("") || !r.IsNull(field)))
                        {
                            r[field] = val;
                            return true;
                        }
                    }
                    return false;
                };
            }
            else
            {
                throw new Exception("Unknown operator");
            }
            return result_Action;
        }
    }
}
