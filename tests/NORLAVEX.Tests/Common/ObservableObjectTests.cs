/*
 * Checks change tracking and validation on ObservableObject through Item, a small subclass with a
 * required property, a ranged property and a property marked IgnoreChanges. Each test builds an
 * Item, calls EnableTracking and then edits it, and checks HasChanges, IsInvalid, the indexer,
 * Error and DataErrors.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Intel.NORLAVEX.Common.Models;
using Xunit;

namespace NORLAVEX.Tests.Common
{
    public class ObservableObjectTests
    {
        /// <summary>
        /// Each setter stores the value before it calls NotifyPropertyChanged, so anything that
        /// reacts to the notification sees the new value.
        /// </summary>
        private class Item : ObservableObject
        {
            private string _name;
            private int _count;
            private bool _expanded;

            [Required]
            public string Name
            {
                get { return _name; }
                set { _name = value; NotifyPropertyChanged("Name"); }
            }

            /// <summary>
            /// With Range(0, 10), the value 11 is invalid and 2 is valid, as
            /// InvalidValuesAreReportedUntilCorrected uses them.
            /// </summary>
            [Range(0, 10)]
            public int Count
            {
                get { return _count; }
                set { _count = value; NotifyPropertyChanged("Count"); }
            }

            [IgnoreChanges]
            public bool Expanded
            {
                get { return _expanded; }
                set { _expanded = value; NotifyPropertyChanged("Expanded"); }
            }

            public Item Child { get; set; }

            /// <summary>
            /// Passes the one child to the base method, or null when there is none;
            /// ChildEditsMarkTheParent depends on this to see edits made to Child.
            /// </summary>
            protected override void EnableChildTracking()
            {
                EnableChildTracking(Child == null ? null : new[] { Child });
            }
        }

        [Fact]
        public void TrackedEditsSetHasChangesExceptIgnoredProperties()
        {
            var item = new Item { Name = "a" };
            // Name is set before EnableTracking, so that assignment does not count and HasChanges
            // starts false.
            item.EnableTracking();
            Assert.False(item.HasChanges);

            item.Expanded = true;
            Assert.False(item.HasChanges);

            item.Count = 3;
            Assert.True(item.HasChanges);

            item.ClearHasChanges();
            Assert.False(item.HasChanges);
        }

        [Fact]
        public void ChildEditsMarkTheParent()
        {
            var parent = new Item { Name = "parent", Child = new Item { Name = "child" } };
            parent.EnableTracking();

            parent.Child.Count = 1;

            Assert.True(parent.HasChanges);
        }

        [Fact]
        public void InvalidValuesAreReportedUntilCorrected()
        {
            var item = new Item { Name = "a" };
            item.EnableTracking();

            // 11 breaks Range(0, 10) and null breaks Required, so both names must appear in
            // DataErrors; the SortedSet puts them in a fixed order for the comparison.
            item.Count = 11;
            item.Name = null;

            Assert.True(item.IsInvalid);
            Assert.False(string.IsNullOrEmpty(item["Count"]));
            Assert.False(string.IsNullOrEmpty(item.Error));
            Assert.Equal(new[] { "Count", "Name" }, new SortedSet<string>(item.DataErrors.Keys));

            // Refreshing the shown errors is not an edit.
            item.ClearHasChanges();
            item.ValidateAll(true);
            Assert.False(item.HasChanges);

            item.Count = 2;
            item.Name = "b";

            Assert.False(item.IsInvalid);
            // Once both values are corrected, the indexer and Error return null rather than an
            // empty string.
            Assert.Null(item["Count"]);
            Assert.Null(item.Error);
        }

        [Fact]
        public void DisablingTrackingKeepsOtherListeners()
        {
            var item = new Item { Name = "a" };
            var heard = new List<string>();
            item.PropertyChanged += (sender, e) => heard.Add(e.PropertyName);
            item.EnableTracking();

            // The handler was attached before EnableTracking and still receives Count after
            // DisableTracking, while HasChanges stays false.
            item.DisableTracking();
            item.Count = 5;

            Assert.Contains("Count", heard);
            Assert.False(item.HasChanges);
        }
    }
}
