/*
 * Exercises helpers from Talsara.Wpf: the NullableObject wrapper, the background-loading
 * BetterLazy, the SimpleNode tree with path creation, DataMatrix row enumeration and
 * header/tooltip localization in AdvancedRelayCommand. Each test builds its object directly and
 * checks it only through public members. The BetterLazy tests wait on ManualResetEventSlim signals
 * set from its events, because the first read returns null and the value only arrives later. The
 * command test sets a static provider and resets it in a finally block so the setting cannot reach
 * other tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Talsara.Wpf;
using Talsara.Wpf.DataStructures;
using Xunit;

namespace Lie.Tests.TalsaraWpf
{
    public class DataToolsTests
    {
        /// <summary>
        /// Adds a Tag through ITagged so the typed path test can see the object each created node
        /// was given.
        /// </summary>
        private class TaggedNode : SimpleNode<string>, ITagged
        {
            public object Tag { get; set; }
        }

        [Fact]
        public void NullableObjectConvertsBothWaysComparesByReferenceAndAnnouncesItsValue()
        {
            var root = new List<int>();
            NullableObject<List<int>> wrapper = root;
            var notices = new List<string>();
            wrapper.PropertyChanged += (s, e) => notices.Add(e.PropertyName);

            List<int> back = wrapper;
            Assert.Same(root, back);
            // Equality goes by reference to the wrapped list: a fresh empty list with the same
            // content is not equal.
            Assert.True(root == wrapper);
            Assert.False(new List<int>() == wrapper);

            wrapper.Value = null;
            Assert.False(wrapper.HasValue);
            // Setting Value to null raised exactly one notice, named "Value", with no separate one
            // for HasValue.
            Assert.Equal(new[] { "Value" }, notices);
            // Converting a null wrapper gives null rather than throwing.
            Assert.Null((List<int>)(NullableObject<List<int>>)null);
        }

        [Fact]
        public void BetterLazyStartsLoadingOnFirstReadAndHandsTheLoadedObjectToItsCallback()
        {
            var loaded = new ManualResetEventSlim();
            string handedOver = null;
            string readInCallback = null;
            // Declared before it is assigned so the callback's closure can read lazy.Value.
            BetterLazy<string> lazy = null;
            lazy = new BetterLazy<string>(() => "content", s => { handedOver = s; readInCallback = lazy.Value; });
            // The value is announced once the load has ended, after the callback.
            lazy.PropertyChanged += (s, e) => loaded.Set();

            Assert.Null(lazy.Value);
            // Wait returns false after 30 seconds, so a load that never ends fails the test
            // instead of hanging it.
            Assert.True(loaded.Wait(30000));

            Assert.Equal("content", handedOver);
            // Inside the callback, Value already returns the loaded object.
            Assert.Equal("content", readInCallback);
            Assert.Equal("content", lazy.Value);
        }

        [Fact]
        public void BetterLazyReportsAFailedLoadOnItsOwnThreadAndCanLoadAgain()
        {
            var failed = new ManualResetEventSlim();
            Exception reported = null;
            var fail = true;
            var lazy = new BetterLazy<string>(() => fail ? throw new InvalidOperationException("broken") : "second", null, true);
            lazy.LoadingFailed += (s, e) => { reported = e.Object; failed.Set(); };

            Assert.Null(lazy.Value);
            Assert.True(failed.Wait(5000));
            // The event argument's Object carries the thrown exception.
            Assert.Equal("broken", reported.Message);

            var loaded = new ManualResetEventSlim();
            lazy.Loaded += (s, e) => loaded.Set();
            fail = false;
            // After a failed load, Value is still null and the read starts a new load, which now
            // succeeds.
            Assert.Null(lazy.Value);
            Assert.True(loaded.Wait(5000));
            Assert.Equal("second", lazy.Value);
        }

        [Fact]
        public void SimpleNodeCreatesAMissingPathOnceAndCollectsContentRecursively()
        {
            var root = new SimpleNode<string>();
            root.GetNodeAndCreatePath("a", "b").Add("x");
            root.GetNodeAndCreatePath("a", "b").Add("x");
            root.GetNodeAndCreatePath("a").Add("y");

            // Asking for "a","b" twice created the path only once, so the root still has one
            // child.
            Assert.Single(root.Children);
            // "x" was added twice but is expected once, and the content of "a" comes before that
            // of its child "b".
            Assert.Equal(new[] { "y", "x" }, root.RecursiveContent);
            Assert.True(root.GetNodeAndCreatePath("a", "b").IsLeaf);
            Assert.False(root.GetNodeAndCreatePath("a").IsEmpty);
        }

        [Fact]
        public void SimpleNodeTypedPathTagsTheNodesItCreates()
        {
            var root = new TaggedNode();

            // Each KeyObjectPair's key becomes a node's Name and its object becomes that node's
            // Tag.
            var leaf = root.GetNodeAndCreatePath<TaggedNode>(new KeyObjectPair("a", 1), new KeyObjectPair("b", 2));

            Assert.Equal("b", leaf.Name);
            Assert.Equal(2, leaf.Tag);
            Assert.Equal(1, ((TaggedNode)root.Children.Single()).Tag);
            // For a path that already exists, the same leaf node is returned.
            Assert.Same(leaf, root.GetNodeAndCreatePath<TaggedNode>(new KeyObjectPair("a", 9), new KeyObjectPair("b", 9)));
        }

        [Fact]
        public void DataMatrixEnumeratesItsRows()
        {
            var rows = new List<object[]> { new object[] { "kg", 1.0 }, new object[] { "lb", 0.45 } };
            var matrix = new DataMatrix
            {
                Columns = new List<MatrixColumn> { new MatrixColumn { Name = "Unit" }, new MatrixColumn { Name = "Factor" } },
                Rows = rows
            };

            // Enumerating the matrix yields its Rows in order.
            Assert.Equal(rows, matrix.Cast<object[]>());
        }

        [Fact]
        public void AdvancedRelayCommandLocalizesHeaderAndTooltipThroughItsProvider()
        {
            // The static default provider applies to commands that set none of their own.
            AdvancedRelayCommand.DefaultLocalizationProvider = key => "default:" + key;
            try
            {
                var command = new AdvancedRelayCommand(() => { }) { HeaderResourceKey = "Save", TooltipResourceKey = "SaveTip" };
                Assert.Equal("default:Save", command.LocalizedHeader);
                Assert.Equal("default:SaveTip", command.LocalizedTooltip);

                // A provider set on the instance takes over from the default.
                command.LocalizationProvider = key => key.ToUpperInvariant();
                Assert.Equal("SAVE", command.LocalizedHeader);

                var typed = new AdvancedRelayCommand<int>(i => { }) { HeaderResourceKey = "Open", TooltipResourceKey = "OpenTip" };
                // The typed command gives back the bare key here, although the static default is
                // still set.
                Assert.Equal("Open", typed.LocalizedHeader);
                typed.LocalizationProvider = key => "[" + key + "]";
                Assert.Equal("[OpenTip]", typed.LocalizedTooltip);
            }
            finally
            {
                AdvancedRelayCommand.DefaultLocalizationProvider = null;
            }
        }
    }
}
