/*
 * Checks FlexibleSerializer in two ways. For each SerializerType, a small Order graph is turned
 * into bytes and read back, and is also deep-copied, and both results must be new objects with the
 * same data. A second test checks which full type names GetAllTypesInObjectTree reports for nested
 * objects, generic lists and null items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Talsara.Serialization;
using Talsara.Validation;
using Xunit;

namespace Lie.Tests.TalsaraTests
{
    public class SerializationTests
    {
        /// <summary>
        /// Order and Line carry both Serializable and DataContract/DataMember so the same classes
        /// can go through every SerializerType in the theory, the binary and data-contract ones
        /// included.
        /// </summary>
        [Serializable]
        [DataContract]
        public class Order
        {
            [DataMember]
            public string Name { get; set; }

            [DataMember]
            public List<Line> Lines { get; set; }
        }

        [Serializable]
        [DataContract]
        public class Line
        {
            [DataMember]
            public int Count { get; set; }
        }

        /// <summary>
        /// Member holds a list of its own type, so the tree walk meets the same type again at a
        /// deeper level.
        /// </summary>
        public class Member : DataObject
        {
            public List<Member> Friends { get; set; }
        }

        public class Shipment
        {
            public Order Order { get; set; }
        }

        [Theory]
        [InlineData(SerializerType.Binary)]
        [InlineData(SerializerType.DataContract)]
        [InlineData(SerializerType.Xml)]
        [InlineData(SerializerType.Json)]
        [InlineData(SerializerType.DataContractJson)]
        [InlineData(SerializerType.FastJson)]
        public void SerializesDeserializesAndDeepCopiesAGraph(SerializerType type)
        {
            // The non-ASCII name checks that text survives each encoding, and two lines with
            // different counts let the order of the list be checked too.
            var order = new Order { Name = "Ä-1", Lines = new List<Line> { new Line { Count = 2 }, new Line { Count = 5 } } };

            var bytes = FlexibleSerializer.Serialize(order, type);
            var read = FlexibleSerializer.Deserialize<Order>(bytes, type);
            var copy = FlexibleSerializer.DeepCopy(order, type);

            foreach (var result in new[] { read, copy })
            {
                Assert.NotSame(order, result);
                Assert.Equal("Ä-1", result.Name);
                Assert.Equal(new[] { 2, 5 }, result.Lines.Select(l => l.Count));
                // Comparing the first line, not just the root, shows that the copy is deep and not
                // a new Order sharing the old lines.
                Assert.NotSame(order.Lines[0], result.Lines[0]);
            }
        }

        [Fact]
        public void GetAllTypesInObjectTreeWalksNestedObjectsAndSkipsIndexersAndNullItems()
        {
            // The friends list holds an empty Member and a null, so the walk must pass over a null
            // item without failing.
            var member = new Member { Friends = new List<Member> { new Member(), null } };

            var types = FlexibleSerializer.GetAllTypesInObjectTree(member);

            Assert.Contains(typeof(Member).FullName, types.Keys);
            Assert.Contains(typeof(List<Member>).FullName, types.Keys);
            Assert.Contains(typeof(List<int>).FullName, FlexibleSerializer.GetAllTypesInObjectTree(new List<int> { 1 }).Keys);
            // The Lines list is empty, so the test expects Line to be found even though no Line
            // instance exists in the tree.
            Assert.Contains(typeof(Line).FullName, FlexibleSerializer.GetAllTypesInObjectTree(new Shipment { Order = new Order { Lines = new List<Line>() } }).Keys);
        }
    }
}
