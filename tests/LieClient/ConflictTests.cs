/*
 * Tests how LcaWrapper detects and resolves a conflict between local data and a server copy. Each
 * test deep-copies freshly built local data as the server version, then changes its last-changed
 * date and one table value. The first test checks that adopting the server version copies values
 * and date over without sharing table instances, and that it fires one update. It also checks that
 * disposing the conflict view removes it from a static localization event. The second test checks
 * that discarding keeps the local values.
 */
using System;
using System.Linq;
using System.Reflection;
using Lie.Client.Domain;
using Talsara.Localization;
using VeldaZo;
using VeldaZo.Enums;
using VeldaZo.Tools;
using Xunit;

namespace Lie.Tests.LieClient
{
    public class ConflictTests
    {
        [Fact]
        public void AServerCopyThatDiffersIsAConflictAndAdoptingItTakesOverItsTablesAsCopies()
        {
            var local = ClientTestData.NewLca();
            var server = local.DeepCopy();
            server.LastChangedDate = new DateTime(2021, 5, 1);
            server.Tables[0].Values[0].Value = 42;
            var wrapper = new LcaWrapper(local);
            var updates = 0;
            wrapper.DocumentUpdateRequired += (s, e) => updates++;

            // An unchanged deep copy is not a conflict and leaves no conflict view. The changed
            // server copy is a conflict and produces the view.
            Assert.False(wrapper.CheckForConflicts(local.DeepCopy()));
            Assert.Null(wrapper.ConflictedDataAsViewModel);
            Assert.True(wrapper.CheckForConflicts(server));
            LcaWrapper serverView = wrapper.ConflictedDataAsViewModel;
            serverView.Dispose();
            // The static event must no longer hold the disposed server view.
            var localizationChanged = (Delegate)typeof(LocalizationHelper).GetField("_localizationChanged", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.DoesNotContain(localizationChanged.GetInvocationList(), handler => handler.Target == serverView);

            wrapper.AdoptServerVersion();

            Assert.Equal(42, local.Tables[0].Values[0].Value);
            // NotSame shows the server's tables were copied onto the local object, not shared with
            // it.
            Assert.NotSame(server.Tables[0], local.Tables[0]);
            Assert.Equal(new DateTime(2021, 5, 1), local.LastChangedDate);
            Assert.Equal(1, updates);
        }

        [Fact]
        public void DiscardingKeepsTheLocalValuesButTakesTheServersDate()
        {
            var local = ClientTestData.NewLca();
            var server = local.DeepCopy();
            server.LastChangedDate = new DateTime(2021, 5, 1);
            server.Tables[0].Values[0].Value = 42;
            var wrapper = new LcaWrapper(local);

            wrapper.CheckForConflicts(server);
            wrapper.DiscardChanges();

            // 7 is the value ClientTestData.NewLca put there. The server's 42 is not taken over,
            // but its date is.
            Assert.Equal(7, local.Tables[0].Values[0].Value);
            Assert.Equal(new DateTime(2021, 5, 1), local.LastChangedDate);
            Assert.Null(wrapper.ConflictedData);
        }
    }
}
