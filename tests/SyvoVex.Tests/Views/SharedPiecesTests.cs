/*
 * Covers two shared view helpers. RevitEventHandler queues work until Revit runs its external
 * event, then completes each task with the result or the exception. FullyObservableCollection
 * forwards property changes of the items it holds, together with their current index. Item raises
 * PropertyChanged on every set of Value, even when the value is unchanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SyvoVex.Views.ExternalEventProcessing;
using SyvoVex.Views.Utilities;
using Xunit;

namespace SyvoVex.Tests.Views
{
    // Revit runs every raised external event at once, and the shared-parameter file is one per session:
    // the classes that raise events or change that file take turns.
    [Collection("Revit session")]
    public class SharedPiecesTests
    {
        [Fact]
        public async Task RevitEventHandlerRunsTheQueuedWorkWhenRevitRaisesItsEventAndHandsBackResultOrError()
        {
            var handler = new RevitEventHandler();
            var app = new UIApplication(new Autodesk.Revit.ApplicationServices.Application()) { ActiveUIDocument = new UIDocument(new Document("Tower")) };

            // Both calls only queue work, and neither task completes until RunPending runs the
            // event.
            var title = handler.RaiseAsync(a => a.ActiveUIDocument.Document.Title);
            var failing = handler.RaiseAsync<string>(a => throw new InvalidOperationException("no model"));
            Assert.False(title.IsCompleted);

            // One RunPending runs both queued items against the app whose document is titled
            // Tower.
            ExternalEvent.RunPending(app);

            Assert.Equal("Tower", await title);
            // The exception thrown inside queued work surfaces when its task is awaited, and it
            // does not spoil the other item's result.
            await Assert.ThrowsAsync<InvalidOperationException>(() => failing);
        }

        private class Item : INotifyPropertyChanged
        {
            private string _value;
            public event PropertyChangedEventHandler PropertyChanged;
            public string Value { get => _value; set { _value = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value))); } }
        }

        [Fact]
        public void FullyObservableCollectionReportsChangesOfTheItemsItHolds()
        {
            var first = new Item();
            var second = new Item();
            var items = new FullyObservableCollection<Item>(new[] { first, second });
            var reported = new List<(int, string)>();
            var replaced = new List<int>();
            items.ItemPropertyChanged += (_, e) => reported.Add((e.CollectionIndex, e.PropertyName));
            // Replace events are collected by index to check that item changes are also raised as
            // collection replaces.
            items.CollectionChanged += (_, e) => { if (e.Action == NotifyCollectionChangedAction.Replace) replaced.Add(e.NewStartingIndex); };

            // Trace: second, at index 1, changes and gives (1, Value). Removing first moves second
            // to index 0, and first's later change is not reported. Third is added at index 1, and
            // its change gives (1, Value) again, each matched by a Replace at index 1.
            second.Value = "x";
            items.Remove(first);
            first.Value = "y";
            var third = new Item();
            items.Add(third);
            third.Value = "z";

            Assert.Equal(new[] { (1, "Value"), (1, "Value") }, reported);
            Assert.Equal(new[] { 1, 1 }, replaced);
        }
    }
}
