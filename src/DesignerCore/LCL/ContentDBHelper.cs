/*
 * Maps database rows onto small content classes and looks up language elements, text and symbol
 * expressions, zones and age ranges through an AseDbConnection. Each ContentDbHelper method
 * formats its values straight into SQL text, runs it with ExecuteQuery, and reads the rows through
 * the matching FromReader method, which returns null for a row with no key so the loops can skip
 * it. The two fallback lookups take two steps: a stored procedure returns an id, and a second
 * query loads the row with that id. The bit lookups throw when no row matches the description.
 */
using PelteMex.AseAtom;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace PelteMex.DesignerCore.LCL
{
    public class HierarchyNode
    {
        public int? NodeId { get; set; }
        public int? LanguageElementId { get; set; }
        public string Name { get; set; }
        public int? LanguageElementTypeId { get; set; }

        /// <summary>
        /// Reads columns by position (0 id, 1 element id, 2 name, 3 type id), so the query's column
        /// order must match. Any read error, such as a column of another type, makes it return
        /// null, and the callers then drop that row.
        /// </summary>
        public static HierarchyNode FromReader(DbDataReader dataReader)
        {
            try
            {
                return new HierarchyNode() {
                    NodeId = dataReader.IsDBNull(0) ? null : dataReader.GetInt32(0),
                    LanguageElementId = dataReader.IsDBNull(1) ? null : dataReader.GetInt32(1),
                    Name = dataReader.IsDBNull(2) ? null : dataReader.GetString(2),
                    LanguageElementTypeId = dataReader.IsDBNull(3) ? null : dataReader.GetInt32(3),
                };
            }
            catch
            {
                return null;
            }
        }
    }

    public class LanguageElement
    {
        public int LanguageElementId { get; set; }
        public string Name { get; set; }
        public int LanguageElementTypeId { get; set; }

        /// <summary>
        /// Reads columns by name and never returns null. If a read throws, the error is traced and
        /// the fields set before the failure keep their values while later ones stay at defaults.
        /// For example, a DBNull LanguageElementId makes Convert.ToInt32 throw, leaving Id 0 and
        /// Name null.
        /// </summary>
        public static LanguageElement FromReader(DbDataReader dataReader)
        {
            LanguageElement le = null;

            le = new LanguageElement();
            try
            {
                le.LanguageElementId = Convert.ToInt32(dataReader["LanguageElementId"], CultureInfo.InvariantCulture);
                le.Name = Convert.ToString(dataReader["Name"], CultureInfo.InvariantCulture).Trim();
                le.LanguageElementTypeId = Convert.ToInt32(dataReader["LanguageElementTypeId"], CultureInfo.InvariantCulture);
            }

            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }

            return le;
        }
    }

    public class LanguageElementType
    {
        public int LanguageElementTypeId { get; set; }
        public string Description { get; set; }
        public bool IsContainer { get; set; }

        /// <summary>
        /// Has no guard, so a DBNull id or flag makes Convert throw out to the caller.
        /// </summary>
        public static LanguageElementType FromReader(DbDataReader dataReader)
        {
            return new LanguageElementType()
            {
                LanguageElementTypeId = Convert.ToInt32(dataReader["LanguageElementTypeId"], CultureInfo.InvariantCulture),
                Description = Convert.ToString(dataReader["Description"], CultureInfo.InvariantCulture),
                IsContainer = Convert.ToBoolean(dataReader["IsContainer"], CultureInfo.InvariantCulture)
            };
        }
    }

    public class TextExpression
    {
        public int TextExpressionId { get; set; }
        public string Label { get; set; }
        public string Text { get; set; }
        public int LanguageElementId { get; set; }

        /// <summary>
        /// Returns null when TextExpressionId is DBNull, so a row without a text expression, as in
        /// the joined rows read by GetChildExpressions, gives no object. GetOrdinal throws if the
        /// column is absent from the result.
        /// </summary>
        public static TextExpression FromReader(DbDataReader dataReader)
        {
            TextExpression textExpression = null;

            if (!dataReader.IsDBNull(dataReader.GetOrdinal("TextExpressionId")))
            {
                textExpression = new TextExpression();
                textExpression.TextExpressionId = Convert.ToInt32(dataReader["TextExpressionId"], CultureInfo.InvariantCulture);
                textExpression.Label = Convert.ToString(dataReader["Label"], CultureInfo.InvariantCulture).Trim();
                textExpression.Text = Convert.ToString(dataReader["Text"], CultureInfo.InvariantCulture).Trim();
                textExpression.LanguageElementId = Convert.ToInt32(dataReader["LanguageElementId"], CultureInfo.InvariantCulture);
            }

            return textExpression;
        }
    }

    public class SymbolExpression
    {
        public int SymbolExpressionId { get; set; }
        public string SymbolSetId { get; set; }
        public string SymbolId { get; set; }
        public int LanguageElementId { get; set; }

        /// <summary>
        /// Works like TextExpression.FromReader, but keyed on SymbolExpressionId. SymbolSetId and
        /// SymbolId are not trimmed.
        /// </summary>
        public static SymbolExpression FromReader(DbDataReader dataReader)
        {
            SymbolExpression symbolExpression = null;

            if (!dataReader.IsDBNull(dataReader.GetOrdinal("SymbolExpressionId")))
            {
                symbolExpression = new SymbolExpression();
                symbolExpression.SymbolExpressionId = Convert.ToInt32(dataReader["SymbolExpressionId"], CultureInfo.InvariantCulture);
                symbolExpression.SymbolSetId = Convert.ToString(dataReader["SymbolSetId"], CultureInfo.InvariantCulture);
                symbolExpression.SymbolId = Convert.ToString(dataReader["SymbolId"], CultureInfo.InvariantCulture);
                symbolExpression.LanguageElementId = Convert.ToInt32(dataReader["LanguageElementId"], CultureInfo.InvariantCulture);
            }

            return symbolExpression;
        }
    }

    public class Zone
    {
        public int ZoneId { get; set; }
        public int ZoneBit { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Returns null when ZoneId is DBNull.
        /// </summary>
        public static Zone FromReader(DbDataReader dataReader)
        {
            Zone zone = null;

            if (!dataReader.IsDBNull(dataReader.GetOrdinal("ZoneId")))
            {
                zone = new Zone();
                zone.ZoneId = Convert.ToInt32(dataReader["ZoneId"], CultureInfo.InvariantCulture);
                zone.ZoneBit = Convert.ToInt32(dataReader["ZoneBit"], CultureInfo.InvariantCulture);
                zone.Description = Convert.ToString(dataReader["Description"], CultureInfo.InvariantCulture);
            }

            return zone;
        }
    }

    public class AgeRange
    {
        public int AgeId { get; set; }
        public int AgeBit { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Returns null when AgeId is DBNull.
        /// </summary>
        public static AgeRange FromReader(DbDataReader dataReader)
        {
            AgeRange ageRange = null;

            if (!dataReader.IsDBNull(dataReader.GetOrdinal("AgeId")))
            {
                ageRange = new AgeRange();
                ageRange.AgeId = Convert.ToInt32(dataReader["AgeId"], CultureInfo.InvariantCulture);
                ageRange.AgeBit = Convert.ToInt32(dataReader["AgeBit"], CultureInfo.InvariantCulture);
                ageRange.Description = Convert.ToString(dataReader["Description"], CultureInfo.InvariantCulture);
            }

            return ageRange;
        }
    }

    /// <summary>
    /// Holds the three objects built from one row of GetChildExpressions. The text or symbol part
    /// is null when the row had none.
    /// </summary>
    public class ExpressionData
    {
        public LanguageElement LanguageElement { get; set; }
        public TextExpression TextExpression { get; set; }
        public SymbolExpression SymbolExpression { get; set; }
    }

    /// <summary>
    /// Each method opens one reader and disposes it before it returns, so no reader stays open
    /// between calls on the shared connection.
    /// </summary>
    class ContentDbHelper
    {
        AseDbConnection _dbClient;

        public ContentDbHelper(AseDbConnection dbClient)
        {
            _dbClient = dbClient;
        }

        /// <summary>
        /// Doubles single quotes so that the value can sit inside a '...' SQL literal, for example
        /// O'Brien becomes O''Brien. Null stays null.
        /// </summary>
        static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Only the first row is used. Returns null when no element has this id.
        /// </summary>
        public LanguageElement GetLanguageElementById(int eleId)
        {
            LanguageElement rootEle = null;
            string sql = string.Format(CultureInfo.InvariantCulture, @"select * from LanguageElements where LanguageElementId={0}", eleId);
            using (DbDataReader reader = _dbClient.ExecuteQuery(sql))
            {
                if (reader.Read())
                {
                    rootEle = LanguageElement.FromReader(reader);
                }
            }

            return rootEle;
        }

        public List<LanguageElementType> GetLanguageElementTypes()
        {
            List<LanguageElementType> eleTypes = new List<LanguageElementType>();

            using (DbDataReader reader = _dbClient.ExecuteQuery("select * from LanguageElementTypes"))
            {
                while (reader.Read())
                {
                    LanguageElementType eleType = LanguageElementType.FromReader(reader);
                    if (eleType != null)
                    {
                        eleTypes.Add(eleType);
                    }
                }
            }

            return eleTypes;
        }

        public List<HierarchyNode> GetTopLevelNodes(string hierarchyName)
        {
            List<HierarchyNode> nodes = new List<HierarchyNode>();

            // Quotes are doubled inline here rather than through EscapeSql, so a null
            // hierarchyName throws NullReferenceException before any query runs.
            using (DbDataReader reader = _dbClient.ExecuteQuery(string.Format(CultureInfo.InvariantCulture, @"select * from GetRootNodes('{0}')", hierarchyName.Replace("'", "''"))))
            {
                while (reader.Read())
                {
                    HierarchyNode node = HierarchyNode.FromReader(reader);
                    if (node != null)
                    {
                        nodes.Add(node);
                    }
                }
            }

            return nodes;
        }

        public List<LanguageElement> GetTopLevelSlotLists()
        {
            List<LanguageElement> slotLists = new List<LanguageElement>();

            using (DbDataReader reader = _dbClient.ExecuteQuery(@"select * from dbo.GetTopLevelSlotLists()"))
            {
                while (reader.Read())
                {
                    LanguageElement ele = LanguageElement.FromReader(reader);
                    if (ele != null)
                    {
                        slotLists.Add(ele);
                    }
                }
            }

            return slotLists;
        }

        /// <summary>
        /// The leading null argument and the element id are passed in that order to the table
        /// function. le must not be null because its id is read while the SQL is built.
        /// </summary>
        public List<TextExpression> GetChildTextExpressions(LanguageElement le, string cultureCode, int ageRange, int zone)
        {
            List<TextExpression> textExpressions = new List<TextExpression>();
            string sql = string.Format(CultureInfo.InvariantCulture, @"select * from dbo.GetChildTextExpressions(null, {0}, '{1}', {2}, {3})",
                le.LanguageElementId,
                EscapeSql(cultureCode),
                ageRange,
                zone);

            using (DbDataReader reader = _dbClient.ExecuteQuery(sql))
            {
                while (reader.Read())
                {
                    TextExpression te = TextExpression.FromReader(reader);
                    if (te != null)
                    {
                        textExpressions.Add(te);
                    }
                }
            }

            return textExpressions;
        }

        public TextExpression GetTextExpression(LanguageElement le, string cultureCode, int ageRange, int zone)
        {
            string sql = string.Format(CultureInfo.InvariantCulture,
                                      @"declare @retVal int EXEC @retVal = GetTextExpressionFallbackId {0}, '{1}', {2}, {3} select @retVal as FallbackId",
                                      le.LanguageElementId,
                                      EscapeSql(cultureCode),
                                      ageRange,
                                      zone);

            int fallbackId = -1;
            using (DbDataReader reader = _dbClient.ExecuteQuery(sql))
            {
                if (reader.Read())
                {
                    // Checks ordinal 0 for DBNull but reads by name. This works because FallbackId
                    // is the only column selected.
                    fallbackId = reader.IsDBNull(0) ? -1 : Convert.ToInt32(reader["FallbackId"], CultureInfo.InvariantCulture);
                }
            }

            if (fallbackId < 0)
                return null;

            TextExpression expression = null;
            sql = string.Format(CultureInfo.InvariantCulture, @"select * from TextExpressions where TextExpressionId={0}", fallbackId);
            using (DbDataReader reader = _dbClient.ExecuteQuery(sql))
            {
                if (reader.Read())
                {
                    expression = TextExpression.FromReader(reader);
                }
            }

            return expression;
        }

        public List<ExpressionData> GetChildExpressions(LanguageElement parentEle, string cultureCode, int ageRange, int zone, string symbolSetId, bool alphabetizeByLabel)
        {
            List<ExpressionData> results = new List<ExpressionData>();

            string textSql = string.Format(CultureInfo.InvariantCulture, "select * from dbo.GetChildTextsAndSymbols(null, {0}, '{1}', {2}, {3}, '{4}')",
                parentEle.LanguageElementId,
                EscapeSql(cultureCode),
                ageRange,
                zone,
                EscapeSql(symbolSetId));

            // The ORDER BY is added after the function call text. Without it, the rows come back
            // in whatever order the function yields.
            if (alphabetizeByLabel)
            {
                textSql += " order by Label";
            }

            bool nullDataFetched = false;
            using (DbDataReader reader = _dbClient.ExecuteQuery(textSql))
            {
                // Every row is kept even when its text or symbol part is missing, so callers must
                // expect null parts in ExpressionData.
                while (reader.Read())
                {
                    ExpressionData ed = new ExpressionData();
                    ed.LanguageElement = LanguageElement.FromReader(reader);
                    ed.SymbolExpression = SymbolExpression.FromReader(reader);
                    ed.TextExpression = TextExpression.FromReader(reader);
                    results.Add(ed);

                    if (ed.SymbolExpression == null || ed.TextExpression == null)
                    {
                        nullDataFetched = true;
                    }
                }

                // One trace line with the full SQL is written per call, not per row, and only
                // after all rows are read.
                if (nullDataFetched)
                {
                    Trace.WriteLine(string.Format(@"[NULL EXPRESSION RESULT] {0}", textSql));
                }
            }

            return results;
        }

        /// <summary>
        /// Follows the same two-step fallback as GetTextExpression, with the symbol set id passed
        /// as a fifth, quoted argument. A negative or NULL procedure result gives null.
        /// </summary>
        public SymbolExpression GetSymbolExpression(LanguageElement le, string cultureCode, int ageRange, int zone, string symbolSetId)
        {
            string sql = string.Format(CultureInfo.InvariantCulture,
                                      @"declare @retVal int EXEC @retVal = GetSymbolExpressionFallbackId {0}, '{1}', {2}, {3}, '{4}' select @retVal as FallbackId",
                                      le.LanguageElementId, EscapeSql(cultureCode), ageRange, zone, EscapeSql(symbolSetId));

            int fallbackId = -1;
            using (DbDataReader reader = _dbClient.ExecuteQuery(sql))
            {
                if (reader.Read())
                {
                    fallbackId = reader.IsDBNull(0) ? -1 : Convert.ToInt32(reader["FallbackId"], CultureInfo.InvariantCulture);
                }
            }

            if (fallbackId < 0)
                return null;

            SymbolExpression expression = null;
            sql = string.Format(CultureInfo.InvariantCulture, @"select * from SymbolExpressions where SymbolExpressionId={0}", fallbackId);
            using (DbDataReader reader = _dbClient.ExecuteQuery(sql))
            {
                if (reader.Read())
                {
                    expression = SymbolExpression.FromReader(reader);
                }
            }

            return expression;
        }

        /// <summary>
        /// Matches Description exactly and uses only the first row. When no row matches, it throws
        /// InvalidOperationException inside the using block, so the reader is still disposed.
        /// </summary>
        public int GetAgeRangeBit(string ageRange)
        {
            string query = string.Format(CultureInfo.InvariantCulture, "select AgeBit from AgeRanges where Description='{0}'", EscapeSql(ageRange));
            int bitVal = -1;
            using (DbDataReader reader = _dbClient.ExecuteQuery(query))
            {
                if (reader.Read())
                {
                    bitVal = Convert.ToInt32(reader["AgeBit"], CultureInfo.InvariantCulture);
                }
                else
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot find age bit for age range: \"{0}\"", ageRange));
                }
            }

            return bitVal;
        }

        /// <summary>
        /// Follows the same lookup as GetAgeRangeBit against Zones.ZoneBit, and throws when no zone
        /// has this description.
        /// </summary>
        public int GetZoneBit(string zone)
        {
            string query = string.Format(CultureInfo.InvariantCulture, "select ZoneBit from Zones where Description='{0}'", EscapeSql(zone));
            int bitVal = -1;
            using (DbDataReader reader = _dbClient.ExecuteQuery(query))
            {
                if (reader.Read())
                {
                    bitVal = Convert.ToInt32(reader["ZoneBit"], CultureInfo.InvariantCulture);
                }
                else
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot find zone bit for zone: \"{0}\"", zone));
                }
            }

            return bitVal;
        }

        /// <summary>
        /// Rows whose AgeId is DBNull are skipped, because AgeRange.FromReader returns null for
        /// them.
        /// </summary>
        public List<AgeRange> GetAllAgeRanges()
        {
            List<AgeRange> results = new List<AgeRange>();
            string ageRangesQuery = @"select * from AgeRanges";
            using (DbDataReader reader = _dbClient.ExecuteQuery(ageRangesQuery))
            {
                while (reader.Read())
                {
                    AgeRange ar = AgeRange.FromReader(reader);
                    if (ar != null)
                    {
                        results.Add(ar);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Rows whose ZoneId is DBNull are skipped in the same way.
        /// </summary>
        public List<Zone> GetAllZones()
        {
            List<Zone> results = new List<Zone>();
            string zonesQuery = @"select * from Zones";
            using (DbDataReader reader = _dbClient.ExecuteQuery(zonesQuery))
            {
                while (reader.Read())
                {
                    Zone z = Zone.FromReader(reader);
                    if (z != null)
                    {
                        results.Add(z);
                    }
                }
            }

            return results;
        }
    }
}
