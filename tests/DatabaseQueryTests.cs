/*
 * Checks, with xUnit facts, the SQL text that DiversityDatabaseQuery.Query returns from
 * CreateQuery after a series of property assignments. The facts expect each assignment to add one
 * piece (an option, a column, a table with its alias, a condition or a pair) rather than replace
 * the last one. Each fact builds a new Query and compares the whole string, spaces and commas
 * included, so any change in how Query joins its pieces breaks them. Where a comment names a
 * Gazetteer method, the fact copies that method's calls, so changing the method means changing the
 * fact.
 */
using DiversityDatabaseQuery;
using Xunit;

namespace DiversityGazetteer.Tests
{
    /// <summary>
    /// The statements that the jobs build with DiversityDatabaseQuery.Query, built as the given callers build them.
    /// </summary>
    public class DatabaseQueryTests
    {
        private static Query PageQuery()
        {
            // as Gazetteer.SetupQuery(QueryType.PlacesDesc) with the name condition of SetupQuerySearch
            Query query = new Query();
            // Both options are expected in the text, "TOP" and then "20", so a second assignment
            // adds to the first.
            query.SelectAddOption = "TOP";
            query.SelectAddOption = "20";
            query.SelectAddElement = "GN.Name";
            query.SelectAddElement = "GN.NameID";
            // Although set before the tables, the order clause is expected at the end: the clause
            // order in the text does not follow the call order.
            query.OrderByAddOrder = new[] { "GN.NameID", "DESC" };
            query.FromAddTable = new[] { "GeoName", "GN" };
            query.FromAddTable = new[] { "GeoPlace", "GP" };
            // A single "AND" joins all three conditions below: "A AND B AND C".
            query.WhereAddOperator = "AND";
            query.WhereAddOperation = new[] { "GP.PlaceID", "=", "GN.PlaceID" };
            query.WhereAddOperation = new[] { "GN.NameID", "<", "41" };
            // Values pass through as given, so a string literal must carry its own N'...' quotes.
            query.WhereAddOperation = new[] { "GN.Name", "LIKE", "N'%Berg%'" };
            return query;
        }

        [Fact]
        public void SearchPageSelectsTopColumnsFromBothTablesWithAllConditionsInOrder()
        {
            Assert.Equal("SELECT TOP 20 GN.Name, GN.NameID FROM GeoName GN, GeoPlace GP"
                + " WHERE GP.PlaceID = GN.PlaceID AND GN.NameID < 41 AND GN.Name LIKE N'%Berg%' ORDER BY GN.NameID DESC",
                PageQuery().CreateQuery());
        }

        [Fact]
        public void CountCountsAllRowsOfTheConditions()
        {
            Query query = new Query();
            query.SelectAddOption = "COUNT";
            // Option and element are expected to be joined by a space, which gives "COUNT (*)".
            query.SelectAddElement = "(*)";
            query.FromAddTable = new[] { "GeoName", "GN" };
            query.FromAddTable = new[] { "GeoPlace", "GP" };
            query.WhereAddOperator = "AND";
            query.WhereAddOperation = new[] { "GP.PlaceID", "=", "GN.PlaceID" };
            query.WhereAddOperation = new[] { "GN.NameID", ">", "-1" };
            Assert.Equal("SELECT COUNT (*) FROM GeoName GN, GeoPlace GP WHERE GP.PlaceID = GN.PlaceID AND GN.NameID > -1", query.CreateQuery());
        }

        [Fact]
        public void CoordinateSearchDeclaresAndSetsThePoint()
        {
            // as Gazetteer.SetupQueryCoords
            Query declare = new Query();
            declare.DeclareAddDeclaration = new[] { "@g", "geography" };
            Query set = new Query();
            set.SetAddAssignment = new[] { "@g", "=", "geography::STGeomFromText('POINT (11.5 48.1)', 4326)" };
            // A Query given only a declaration or an assignment renders just that statement, with
            // no SELECT.
            Assert.Equal("DECLARE @g geography", declare.CreateQuery());
            Assert.Equal("SET @g = geography::STGeomFromText('POINT (11.5 48.1)', 4326)", set.CreateQuery());
        }

        [Fact]
        public void InsertListsTheColumnsAndTheirValues()
        {
            // as Gazetteer.SetupAddNameQuery
            Query query = new Query();
            query.InsertIntoAddTable = "GeoName";
            // The expected text puts the column names and then the values, each list comma-joined
            // without spaces and in the order they were added.
            query.InsertIntoAddAssignment = new[] { "PlaceID", "5" };
            query.InsertIntoAddAssignment = new[] { "Name", "N'Isar'" };
            query.InsertIntoAddAssignment = new[] { "LanguageCode", "'de'" };
            Assert.Equal("INSERT INTO GeoName (PlaceID,Name,LanguageCode) VALUES (5,N'Isar','de')", query.CreateQuery());
        }

        [Fact]
        public void DeleteNamesTheAliasBeforeFrom()
        {
            // as Gazetteer.SetupDeleteNameQuery
            string[] tableName = { "[GeoName]", "GN" };
            Query query = new Query();
            // Only the alias goes after DELETE; the bracketed table name and its alias come in
            // through the FROM table.
            query.DeleteAddTable = tableName[1];
            query.FromAddTable = tableName;
            // With a single condition and no operator set, no AND appears.
            query.WhereAddOperation = new[] { "GN.NameID", "=", "7" };
            Assert.Equal("DELETE GN FROM [GeoName] GN WHERE GN.NameID = 7", query.CreateQuery());
        }
    }
}
