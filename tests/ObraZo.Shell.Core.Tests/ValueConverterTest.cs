/*
 * Tests two value converters against a small Profile object: one that passes the object itself
 * through, and one that reads and writes a single named property of it.
 */
using System;
using ObraZo.Shell.Core.Workflow.DataItems;
using ObraZo.Shell.Core.Workflow.DataItems.ValueConverters;
using Xunit;

namespace ObraZo.Shell.Core.Tests
{
    public class ValueConverterTest
    {
        private class Profile
        {
            public double Depth { get; set; }

            public string Name { get { return "profile"; } }
        }

        [Fact]
        public void AggregationValueConverterPassesTheValueThrough()
        {
            var profile = new Profile();
            IValueConverter converter = new AggregationValueConverter(profile);

            Assert.Same(profile, converter.ConvertedValue);
            Assert.Equal(typeof(Profile), converter.ConvertedValueType);

            var other = new Profile();
            // Setting ConvertedValue also replaces OriginalValue, so both sides hold the same
            // object.
            converter.ConvertedValue = other;
            Assert.Same(other, converter.OriginalValue);
            // The deep clone still returns the very same Profile instance, not a copy.
            Assert.Same(other, ((AggregationValueConverter)((AggregationValueConverter)converter).DeepClone()).OriginalValue);
            Assert.Equal("convertor: (" + other + ")", converter.ToString());
        }

        [Fact]
        public void PropertyValueConverterReadsAndWritesTheProperty()
        {
            var profile = new Profile { Depth = 2.0 };
            IExplicitValueConverter converter = new PropertyValueConverter(profile, "Depth");

            Assert.Equal(2.0, converter.ConvertedValue);
            converter.ConvertedValue = 3.0;
            Assert.Equal(3.0, profile.Depth);
            // Update writes the value just as the setter does; the timestamp argument has no
            // effect this test checks.
            converter.Update(DateTime.Now, 4.0);
            Assert.Equal(4.0, profile.Depth);
        }

        [Fact]
        public void PropertyValueConverterThrowsForAPropertyThatTheObjectLacks()
        {
            // "depth" differs from Depth only by case, and construction succeeds; the error
            // appears only when the value is read.
            var converter = new PropertyValueConverter(new Profile(), "depth");

            Assert.Throws<InvalidOperationException>(() => converter.ConvertedValue);
        }
    }
}
