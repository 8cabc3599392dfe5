using System.Diagnostics;
using System.IO;
using System.Linq;

namespace DalreNix.Plugins.XBeach.Common.Tests
{
    /// <summary>
    /// Writes a small xboutput.nc in the engine's layout with ncgen (netcdf-bin): 4 grid points,
    /// global output at 0, 10 and 20 s, mean output at 20 s, and point output every 5 s for an
    /// output point (type 0) and a runup gauge (type 1).
    /// </summary>
    internal static class XBeachOutputFile
    {
        private const string Cdl = @"netcdf xboutput {
dimensions:
    globalx = 4 ; globaly = 1 ; globaltime = 3 ; meantime = 1 ; pointtime = 5 ; points = 2 ;
variables:
    double globalx(globalx) ; globalx:units = ""m"" ;
    double globaly(globaly) ; globaly:units = ""m"" ;
    double globaltime(globaltime) ; globaltime:units = ""s"" ;
    double meantime(meantime) ; meantime:units = ""s"" ;
    double pointtime(pointtime) ; pointtime:units = ""s"" ;
    double pointtypes(points) ; pointtypes:units = ""-"" ;
    double point_xz(pointtime, points) ; point_xz:units = ""m"" ;
    double point_zs(pointtime, points) ; point_zs:units = ""m"" ;
    double zb(globaltime, globaly, globalx) ; zb:units = ""m"" ;
    double zs(globaltime, globaly, globalx) ; zs:units = ""m"" ;
    double zs_mean(meantime, globaly, globalx) ; zs_mean:units = ""m"" ;
    double zs_min(meantime, globaly, globalx) ;
    double zs_max(meantime, globaly, globalx) ;
    double zs_var(meantime, globaly, globalx) ;
data:
    globalx = -30, -20, -10, 0 ;
    globaly = 0 ;
    globaltime = 0, 10, 20 ;
    meantime = 20 ;
    pointtime = 0, 5, 10, 15, 20 ;
    pointtypes = 0, 1 ;
    point_xz = -30, -5, -30, -4, -30, -3, -30, -4, -30, -5 ;
    point_zs = 1.5, 2.0, 1.5, 2.2, 1.5, 2.4, 1.5, 2.2, 1.5, 2.0 ;
    zb = -3, -2, -1, 0, -3, -2, -1, 0, -3, -2, -1.1, 0 ;
    zs = 1.5, 1.5, 1.5, 1.5, 1.6, 1.6, 1.6, 1.6, 1.7, 1.7, 1.7, 1.7 ;
    zs_mean = 1.6, 1.6, 1.6, 1.6 ;
    zs_min = 1.5, 1.5, 1.5, 1.5 ;
    zs_max = 1.7, 1.7, 1.7, 1.7 ;
    zs_var = 0.1, 0.1, 0.1, 0.1 ;
}";

        /// <param name="pointOutput">False leaves the point variables out, as a run without output
        /// points and runup gauges does.</param>
        public static string Write(string directory, bool pointOutput = true)
        {
            var cdlPath = Path.Combine(directory, "xboutput.cdl");
            var ncPath = Path.Combine(directory, "xboutput.nc");
            File.WriteAllLines(cdlPath, Cdl.Split('\n').Where(l => pointOutput || !l.TrimStart().StartsWith("point") && !l.TrimStart().StartsWith("double point")));
            using (var ncgen = Process.Start(new ProcessStartInfo("ncgen", string.Format("-o \"{0}\" \"{1}\"", ncPath, cdlPath)) { UseShellExecute = false }))
            {
                ncgen.WaitForExit();
            }
            File.Delete(cdlPath);
            return ncPath;
        }
    }
}
