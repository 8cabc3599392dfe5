/*
 * Writes the wave boundary setup for an XBeach model export. The main params writer gets `instat`
 * and `bcfile` lines. A `waves.lst` file in the export folder lists one `.bnd` spectrum file per
 * entry, and each entry's duration is split into lines of at most 3600 seconds. Entries are sorted
 * by Time first. Each duration is the gap to the next entry's time, or the remaining model run
 * time for the last entry.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using ObraZo.Shell.Core;
using ObraZo.Utils;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Collections.Generic;
using ObraZo.Utils.Data;

namespace DalreNix.Plugins.XBeach.Common.Models.WaveInput
{
    [Entity]
    public class XBeachWaveInputList : Unique<long>, IXBeachInput, ICloneable, INameable, IProjectItemOwned
    {
        public XBeachWaveInputList() : this(new EventedList<XBeachWaveInputSpectral>()) {}

        public XBeachWaveInputList(IEventedList<XBeachWaveInputSpectral> spectrumList)
        {
            SpectrumList = spectrumList;
        }

        public virtual IEventedList<XBeachWaveInputSpectral> SpectrumList { get; protected set; }

        public void WriteInputFile(XBeach1DModelBase model, StreamWriter writer, string exportPath)
        {
            // Upper bound, in seconds, for the duration on any single line of the list file.
            const int swanTimeStepInSecs = 3600;

            writer.WriteLine("instat     = jons");
            writer.WriteLine("bcfile     = waves.lst");

            // The loop indexes this sorted array, so file numbers follow time order, not the order
            // of SpectrumList.
            var waveInputSpectralsOrderedByTime = SpectrumList.OrderBy(c => c.Time).ToArray();

            using (var waveListStreamWriter = new StreamWriter(Path.Combine(exportPath, "waves.lst")))
            {
                waveListStreamWriter.WriteLine("FILELIST");

                for (var i = 0; i < SpectrumList.Count; i++)
                {
                    var waveFileName = string.Format("waves{0}.bnd", i + 1);

                    var waveInputSpectralAtCurrentTimeStep = waveInputSpectralsOrderedByTime[i];
                    // With times 0 and 5000 and a 10000 s run, the first entry gets 5000 s and the
                    // last gets 10000 - 5000 + 1 = 5001 s; the cast truncates fractions.
                    var numberOfSecondsToWrite = (int) (i == SpectrumList.Count - 1
                        ? ((model.StopTime - model.StartTime).TotalSeconds - waveInputSpectralAtCurrentTimeStep.Time) + 1
                        : waveInputSpectralsOrderedByTime[i + 1].Time - waveInputSpectralAtCurrentTimeStep.Time);

                    // Unimodal entries use WavePeriod; bimodal ones use the smaller of the two
                    // periods.
                    var conditionalWavePeriod = (waveInputSpectralAtCurrentTimeStep.Mode == XBeachSpectrumMode.UniModal
                                                    ? waveInputSpectralAtCurrentTimeStep.WavePeriod
                                                    : Math.Min(
                                                        waveInputSpectralAtCurrentTimeStep.WavePeriod,
                                                        waveInputSpectralAtCurrentTimeStep.WavePeriod2));

                    // Each spectrum writes its own boundary file and receives the model's
                    // overwrite flag.
                    waveInputSpectralAtCurrentTimeStep.WriteSpectrumFile(Path.Combine(exportPath, waveFileName), model.OverWriteModelSetup);

                    if (numberOfSecondsToWrite > swanTimeStepInSecs)
                    {
                        // For 5000 s, Floor(5000 / 3600) = 1, so one 3600 s line is written and
                        // 1400 s remain.
                        var numberOfTimesToWriteInOneHourSteps = (int) Math.Floor(numberOfSecondsToWrite/(double) swanTimeStepInSecs);

                        for (var j = 0; j < numberOfTimesToWriteInOneHourSteps; j++)
                        {
                            // Each line holds the duration, a quarter of the chosen period
                            // formatted with at least two decimals (period 10 gives 2.50), and the
                            // file name, all in invariant culture.
                            waveListStreamWriter.WriteLine("{0} {1} {2}",
                            swanTimeStepInSecs.ToString(CultureInfo.InvariantCulture),
                            (conditionalWavePeriod / 4).ToString("0.00#####", CultureInfo.InvariantCulture),
                            waveFileName);
                        }

                        numberOfSecondsToWrite -= numberOfTimesToWriteInOneHourSteps * swanTimeStepInSecs;
                    }

                    // A gap of exactly 3600 s skips the block above and is written here; a gap of
                    // 7200 s leaves no remainder line.
                    if (numberOfSecondsToWrite != 0)
                    {
                        waveListStreamWriter.WriteLine("{0} {1} {2}",
                            numberOfSecondsToWrite.ToString(CultureInfo.InvariantCulture),
                            (conditionalWavePeriod/4).ToString("0.00#####", CultureInfo.InvariantCulture),
                            waveFileName);
                    }
                }
            }
        }

        [NoNotifyPropertyChange]
        [NoNotifyCollectionChange]
        public IProjectItem Owner { get; set; }

        [NoNotifyPropertyChange]
        public string Name
        {
            // The name is fixed, and the setter discards any value.
            get { return "Waves"; }
            set {}
        }

        /// <summary>
        /// Each spectrum is cloned, and any clone that is not an XBeachWaveInputSpectral is
        /// dropped.
        /// </summary>
        public object Clone()
        {
            return new XBeachWaveInputList(
                new EventedList<XBeachWaveInputSpectral>(
                    SpectrumList.Select(s => s.Clone()).OfType<XBeachWaveInputSpectral>()));
        }
    }
}
