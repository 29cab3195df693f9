using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MyActiveX.Tests
{
    /// <summary>
    /// Reads what reached a printer stand-in: each CUPS queue's backend writes every job to a file in its spool
    /// folder (stubs/setup.sh).
    /// </summary>
    static class Spool
    {
        public const string Folder = "/var/spool/myactivex/";

        static string[] Files(string queue) =>
            Directory.GetFiles(Folder + queue, "job-*.bin").OrderBy(f => f).ToArray();

        /// <summary>Runs the action and returns the jobs it left in the queue, waiting for them to arrive.</summary>
        public static byte[][] Jobs(string queue, int count, Action action)
        {
            var before = Files(queue);
            action();
            for (int i = 0; i < 150 && Files(queue).Length < before.Length + count; i++)
                Thread.Sleep(100);
            Thread.Sleep(300);
            var added = Files(queue).Except(before).ToArray();
            Assert.Equal(count, added.Length);
            return added.Select(File.ReadAllBytes).ToArray();
        }

        public static string Text(string queue, Action action) =>
            Encoding.UTF8.GetString(Jobs(queue, 1, action)[0]);
    }
}
