using System;
using System.Collections.Generic;
using System.Linq;
using PAY.Client.Data;
using PAY.Client.Utils;
using Xunit;

namespace PAY.Client.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void Converter_reads_textual_booleans_and_DBNull()
        {
            Assert.Equal(1, Converter.Convert<int?>("True"));
            Assert.Equal(0, Converter.Convert<int>("False"));
            Assert.True(Converter.Convert<bool?>("1"));
            Assert.False(Converter.Convert<bool>(0));
            Assert.Null(Converter.Convert<int?>(DBNull.Value));
            Assert.Equal(DBNull.Value, Converter.Convert(DBNull.Value, typeof(int)));
            Assert.Null(Converter.Convert(DBNull.Value, typeof(string)));
            Assert.Equal(12, Converter.Convert<int?>("12"));
        }
    }
}
