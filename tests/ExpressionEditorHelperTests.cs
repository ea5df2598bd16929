/*
 * Checks with xUnit that the AsType extension maps a DbType, and each entry of a name-to-DbType
 * dictionary, onto a formula's CLR type, and that unsupported DbTypes throw.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Xunit;

namespace LANNOLOR.Amelia.Tools.ExpressionEditor.Tests
{
    public class ExpressionEditorHelperTests
    {
        /// <summary>
        /// Formula types are coarser than DbTypes: Int64 and UInt32 both become int, Single becomes
        /// double, Time becomes DateTime.
        /// </summary>
        [Theory]
        [InlineData(DbType.Single, typeof(double))]
        [InlineData(DbType.Time, typeof(DateTime))]
        [InlineData(DbType.Int64, typeof(int))]
        [InlineData(DbType.UInt32, typeof(int))]
        [InlineData(DbType.Boolean, typeof(bool))]
        [InlineData(DbType.String, typeof(string))]
        [InlineData(DbType.Object, typeof(object))]
        public void DbTypesMapOntoTheTypesOfFormulas(DbType dbType, Type type)
        {
            Assert.Equal(type, dbType.AsType());
            // The dictionary result keeps the same keys.
            Assert.Equal(type, new Dictionary<string, DbType> { { "A", dbType } }.AsType()["A"]);
        }

        [Fact]
        public void AnUnsupportedDbTypeThrows()
        {
            // Assert.Throws passes only for exactly Exception, not a subclass.
            Assert.Throws<Exception>(() => DbType.Guid.AsType());
            // One unsupported entry, Binary, makes the whole conversion throw, even though Double
            // is supported.
            Assert.Throws<Exception>(() => new Dictionary<string, DbType> { { "A", DbType.Double }, { "B", DbType.Binary } }.AsType());
        }
    }
}
