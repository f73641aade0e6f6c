/*
 * Boots the host once per test in its own data folder and feeds it text commands in order.
 * Disposal deletes a generated folder and fails the test if the engine counted any error. Tests
 * run one at a time because they share static state such as GameData.Instance.
 */
using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>One boot of the host in a fresh data folder; disposing it checks that nothing logged an error.</summary>
    public sealed class Run : IDisposable
    {
        public readonly Player Player;
        public readonly string DataDir;
        private readonly bool keepData;

        public Run(bool debug = false, string dataDir = null)
        {
            // A folder passed in by the caller is kept here; the caller deletes it.
            keepData = dataDir != null;
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "host-test-" + Guid.NewGuid().ToString("N"));
            Player = new Player(debug, DataDir, TextWriter.Null);
            Player.Boot();
        }

        public Run Do(params string[] commands)
        {
            foreach (var command in commands)
            {
                Player.Run(command);
            }
            return this;
        }

        public string Show()
        {
            return Player.Show();
        }

        public void Dispose()
        {
            // The count is read first and asserted last, so the folder is deleted even when the
            // assertion throws.
            int errors = Engine.ErrorCount;
            if (!keepData && Directory.Exists(DataDir))
            {
                Directory.Delete(DataDir, true);
            }
            Assert.Equal(0, errors);
        }
    }
}
