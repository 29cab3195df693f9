// Part of the stand-ins in stubs/ (Spire.Pdf, DYMO): hands a file to a CUPS queue as one raw job with `lp`.
using System;
using System.Diagnostics;

namespace Stubs
{
    internal static class CupsLp
    {
        public static void Print(string printerName, string file, int copies)
        {
            var lp = Process.Start(new ProcessStartInfo("lp", $"-d \"{printerName}\" -n {copies} -o raw \"{file}\"")
                { UseShellExecute = false, RedirectStandardOutput = true });
            lp.StandardOutput.ReadToEnd();
            lp.WaitForExit();
            if (lp.ExitCode != 0) throw new InvalidOperationException("lp could not print on " + printerName);
        }
    }
}
