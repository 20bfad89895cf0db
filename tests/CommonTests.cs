/*
 * Checks the shared helpers: property copying between two nested test types, Base64 encoding of an
 * icon, the Assigned/NotAssigned emptiness rules, and JSON serialization plus a singleton
 * accessor. None of these tests calls Session.Use, so they run without any back-end session.
 */
using System;
using System.Drawing;
using AlvoDex.HelperClasses;
using AlvoDex.LogoApp.Common;
using AlvoDex.LogoApp.Models;
using Xunit;

namespace AlvoDex.Tests
{
    public class CommonTests
    {
        /// <summary>
        /// Source and Target pair up same-named properties whose types differ, so the mapping test
        /// can show which pairs are copied and which are skipped.
        /// </summary>
        public class Source
        {
            public string Name { get; set; }
            public int Count { get; set; }
            public int? Level { get; set; }
            internal string Note { get; set; }
        }

        public class Target
        {
            public string Name { get; set; }
            public long Count { get; set; }
            public int Level { get; set; }
            internal string Note { get; set; }
        }

        [Fact]
        public void MapTo_CopiesOnlySameNamedPropertiesOfTheSameType()
        {
            // The assertions below show what is copied. Count is not copied (int to long), so it
            // keeps its default of 0. Level is copied from int? to int. The internal Note is
            // copied as well.
            var target = new Source { Name = "Ayşe", Count = 3, Level = 2, Note = "VIP" }.CreateMapped<Source, Target>();
            Assert.Equal("Ayşe", target.Name);
            Assert.Equal("VIP", target.Note);
            Assert.Equal(0, target.Count);
            Assert.Equal(2, target.Level);
        }

        [Fact]
        public void LoadImage_GivesTheIconAsBase64()
        {
            // FromBase64String throws on malformed text, so the test fails here if LoadImage does
            // not return valid Base64. Only then are the leading bytes compared.
            byte[] bytes = Convert.FromBase64String(Common.LoadImage(SystemIcons.Application));
            Assert.Equal(new byte[] { 0, 0, 1, 0 }, new[] { bytes[0], bytes[1], bytes[2], bytes[3] });
        }

        [Fact]
        public void Assigned_TreatsEmptyValuesAsUnassigned()
        {
            // Null, DBNull, the empty string, DateTime.MinValue and a boxed NaN all count as
            // unassigned, while 0.0 counts as assigned, so zero is not treated as empty.
            Assert.True(((object)null).NotAssigned());
            Assert.True(DBNull.Value.NotAssigned());
            Assert.True("".NotAssigned());
            Assert.True(DateTime.MinValue.NotAssigned());
            Assert.True(((object)double.NaN).NotAssigned());
            Assert.True(0.0.Assigned());
            Assert.True(((object)"x").Assigned());
        }

        [Fact]
        public void JsonSerializer_RoundTripsAndLeavesNullsOut()
        {
            var lookUp = new NetsisNetLookUp { ViewName = "CARIANA", ReturnIndex = 1 };
            string json = lookUp.Serialize();
            // LookUpCation is never set, so its absence shows that Serialize leaves null
            // properties out of the JSON.
            Assert.DoesNotContain("LookUpCation", json);
            Assert.Equal("CARIANA", JsonSerializer<NetsisNetLookUp>.DeSerialize(json).ViewName);
            // Malformed JSON makes DeSerialize return null instead of throwing.
            Assert.Null(JsonSerializer<UserConfig>.DeSerialize("{not json"));
            // Instance hands back the same object on every call.
            Assert.Same(AppHelper.Instance(), AppHelper.Instance());
        }
    }
}
