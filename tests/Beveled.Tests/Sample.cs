using System.IO;
using Beveled;
using Xunit;

// BevelPartLoader shares one LispEngine and the GL test owns the display: run one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Beveled.Tests
{
    static class Sample
    {
        /// <summary>The input.txt shipped beside Beveled.exe, loaded as Main loads it.</summary>
        public static BevelPart Load()
        {
            return BevelPartLoader.LoadFromText(File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(Sample).Assembly.Location), "input.txt")));
        }
    }
}
