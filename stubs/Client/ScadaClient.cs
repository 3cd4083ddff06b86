// Stand-in for the SCADA server's client: it serves the files and the archive data of a storage
// folder. View/ holds the files; Data.csv holds the archive points: ArchiveBit,CnlNum,Timestamp,Val,Stat.
using System.Globalization;
using Scada.Data.Models;
using Scada.Protocol;

namespace Scada.Client
{
    /// <summary>
    /// Represents a client of the SCADA server.
    /// </summary>
    public class ScadaClient(string storageDir)
    {
        private Dictionary<(int ArchiveBit, int CnlNum), SortedDictionary<DateTime, CnlData>> archiveData;


        /// <summary>
        /// Reads the rows of a CSV file of the storage, skipping its header line.
        /// </summary>
        public IEnumerable<string[]> ReadTable(string fileName, int fieldCount)
        {
            return File.ReadLines(Path.Combine(storageDir, fileName))
                .Skip(1)
                .Where(line => !string.IsNullOrWhiteSpace(line))
                .Select(line => line.Split(',', fieldCount));
        }

        /// <summary>
        /// Gets the points of the channel in the archive, loading Data.csv first.
        /// </summary>
        private SortedDictionary<DateTime, CnlData> GetArchivePoints(int archiveBit, int cnlNum)
        {
            if (archiveData == null)
            {
                archiveData = [];

                foreach (string[] fields in ReadTable("Data.csv", 5))
                {
                    var key = (int.Parse(fields[0]), int.Parse(fields[1]));
                    DateTime timestamp = DateTime.Parse(fields[2], CultureInfo.InvariantCulture,
                        DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);

                    if (!archiveData.TryGetValue(key, out var points))
                        archiveData[key] = points = [];

                    points[timestamp] = new CnlData(double.Parse(fields[3], CultureInfo.InvariantCulture),
                        int.Parse(fields[4]));
                }
            }

            return archiveData.GetValueOrDefault((archiveBit, cnlNum)) ?? [];
        }

        /// <summary>
        /// Downloads the file to the stream.
        /// </summary>
        public void DownloadFile(RelativePath path, Stream stream, bool throwOnFail)
        {
            string fileName = Path.Combine(storageDir, path.TopFolder.ToString(), path.Path);

            if (File.Exists(fileName))
            {
                using FileStream fileStream = File.OpenRead(fileName);
                fileStream.CopyTo(stream);
            }
            else if (throwOnFail)
            {
                throw new ScadaException(string.Format(CommonPhrases.NamedFileNotFound, path.Path));
            }
        }

        /// <summary>
        /// Gets the trend of the channel within the time range.
        /// </summary>
        public Trend GetTrend(int archiveBit, TimeRange timeRange, int cnlNum)
        {
            var points = GetArchivePoints(archiveBit, cnlNum).Where(p => timeRange.Contains(p.Key)).ToList();
            Trend trend = new(cnlNum, points.Count);
            trend.Points.AddRange(points.Select(p => new TrendPoint(p.Key, p.Value.Val, p.Value.Stat)));
            return trend;
        }

        /// <summary>
        /// Gets the trends of the channels within the time range, on the union of their timestamps.
        /// </summary>
        public TrendBundle GetTrends(int archiveBit, TimeRange timeRange, int[] cnlNums)
        {
            var channelPoints = cnlNums.Select(cnlNum => GetArchivePoints(archiveBit, cnlNum)).ToArray();
            var timestamps = channelPoints.SelectMany(points => points.Keys)
                .Where(timeRange.Contains).Distinct().Order().ToList();
            TrendBundle trendBundle = new(cnlNums, timestamps.Count);
            trendBundle.Timestamps.AddRange(timestamps);

            for (int i = 0; i < cnlNums.Length; i++)
            {
                trendBundle.Trends[i].AddRange(timestamps.Select(t => channelPoints[i].GetValueOrDefault(t)));
            }

            return trendBundle;
        }

        /// <summary>
        /// Gets the data of the channels at exactly the time; undefined where there is none.
        /// </summary>
        public Slice GetSlice(int archiveBit, DateTime timestamp, int[] cnlNums)
        {
            Slice slice = new(timestamp, cnlNums);

            for (int i = 0; i < cnlNums.Length; i++)
            {
                slice.CnlData[i] = GetArchivePoints(archiveBit, cnlNums[i]).GetValueOrDefault(timestamp);
            }

            return slice;
        }
    }
}
