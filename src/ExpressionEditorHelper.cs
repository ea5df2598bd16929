/*
 * Maps database column types to the CLR types an expression editor works with, either one DbType
 * at a time or for a whole name-to-DbType dictionary. The dictionary overload calls the
 * single-value mapping for each entry, so one unsupported type throws and no partial result is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using LANNOLOR.Math.Expression;
using DevExpress.XtraRichEdit;
namespace LANNOLOR.Amelia.Tools.ExpressionEditor
{
    public static class ExpressionEditorHelper
    {
        /// <summary>
        /// A new list is built on every read, so callers can change it without affecting others; it
        /// omits object, which AsType returns for DbType.Object.
        /// </summary>
        public static List<Type> SupportedDataTypes
        {
            get
            {
                return new List<Type>() { typeof(double), typeof(DateTime), typeof(int), typeof(bool), typeof(string) };
            }
        }
        public static Type AsType(this DbType type)
        {
            switch (type)
            {
                // Single widens to double, so float columns share the double type.
                case DbType.Double:
                case DbType.Single:
                    return typeof(double);
                case DbType.DateTime:
                case DbType.Time:
                    return typeof(DateTime);
                // Int64 and the unsigned types map to int as well (uint is not in
                // SupportedDataTypes), so the mapped type cannot hold values outside the int range.
                case DbType.Int16:
                case DbType.Int32:
                case DbType.Int64:
                case DbType.UInt16:
                case DbType.UInt32:
                case DbType.UInt64:
                    return typeof(int);
                case DbType.Boolean:
                    return typeof(bool);
                case DbType.String:
                    return typeof(string);
                case DbType.Object:
                    return typeof(object);
                default:
                    // Types not listed, such as Decimal, Guid or Date, land here and throw.
                    throw new Exception("unsupported type");
            }
        }
        public static Dictionary<string, Type> AsType(this Dictionary<string, DbType> dictionary)
        {
            // Keys come from a source dictionary and so are unique, which means Add never meets a
            // duplicate.
            Dictionary<string, Type> types = new Dictionary<string, Type>();
            foreach (string key in dictionary.Keys)
            {
                types.Add(key, AsType(dictionary[key]));
            }
            return types;
        }

    }
}
