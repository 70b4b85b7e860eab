/*
 * Runs the built command-line program as a separate dotnet process in a fresh temporary folder and
 * checks the files it leaves: batch conversion from an input folder into an output folder,
 * in-place conversion with --isfix, a single file with its options, and the messages for bad
 * options and --version. Every run must exit with code 0, including those that only print a
 * message.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ImageToZeppOS.Tests
{
    /// <summary>
    /// Runs the built program with arguments in a temporary folder, as users do.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        private readonly string folder = Images.NewFolder();

        public void Dispose() => Directory.Delete(folder, true);

        /// <summary>
        /// Standard output is read to the end before waiting for exit, so a full pipe cannot stall
        /// the child; arguments go through ArgumentList, which quotes each one.
        /// </summary>
        private string Run(params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardOutput = true };
            // The program's DLL is expected in the test assembly's own output folder.
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "ImageToZeppOS_CLI.dll"));
            foreach (string arg in args)
                start.ArgumentList.Add(arg);
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        private string At(params string[] parts) => Path.Combine(folder, Path.Combine(parts));

        /// <summary>
        /// b.png sits in a nested folder, yet its TGA lands directly in output/set1, so each top
        /// subfolder of the input maps to one output folder; its 30x12 size must survive the round
        /// trip.
        /// </summary>
        [Fact]
        public void BatchConvertsEachFileOfEachSubfolderIntoItsOutputFolder()
        {
            Images.WritePng(At("images", "set1", "a.png"));
            Images.WritePng(At("images", "set1", "sub", "b.png"), 30, 12);

            // Fix 2 keeps the stored width at 20, where fix 1 pads it to 32.
            Run("png-to-tga", "-i", "images", "-o", "output", "-f", "2");
            Assert.Equal(20, BitConverter.ToUInt16(File.ReadAllBytes(At("output", "set1", "a.tga")), 12));
            Assert.True(File.Exists(At("output", "set1", "b.tga")));

            Run("tga-to-png", "-i", "output", "-o", "back", "-f", "2");
            Images.AssertStripes(At("back", "set1", "a.png"));
            Images.AssertStripes(At("back", "set1", "b.png"), 30, 12);
        }

        /// <summary>
        /// keep.tga has no PNG of its name and must outlive the pass; the PNGs are then renamed so
        /// the reverse pass can write a.png and the rest, and the renamed files must be left alone.
        /// </summary>
        [Fact]
        public void IsFixConvertsEveryFileNextToItsSourceAndDeletesOnlyItsOwnTarget()
        {
            string[] names = { "a", "b", "c" };
            foreach (string name in names)
                Images.WritePng(At("images", "set1", name + ".png"));
            File.WriteAllText(At("images", "set1", "keep.tga"), "not from a.png");

            Run("png-to-tga", "--isfix", "-i", "images");
            Assert.True(File.Exists(At("images", "set1", "keep.tga")));
            File.Delete(At("images", "set1", "keep.tga"));
            foreach (string name in names)
            {
                Assert.True(File.Exists(At("images", "set1", name + ".tga")), name);
                File.Move(At("images", "set1", name + ".png"), At("images", "set1", "keep-" + name + ".png"));
            }

            Run("tga-to-png", "--isfix", "-i", "images");
            foreach (string name in names)
            {
                Images.AssertStripes(At("images", "set1", name + ".png"));
                Assert.True(File.Exists(At("images", "set1", "keep-" + name + ".png")));
            }
        }

        /// <summary>
        /// With --highquality true, the four-colour picture still takes the true-colour path, type
        /// 2 with no colour map.
        /// </summary>
        [Fact]
        public void SingleFileGoesToTheOutputPathWithItsOptions()
        {
            Images.WritePng(At("a.png"));

            Run("png-to-tga", "-i", "a.png", "-o", "a.tga", "-f", "1", "--highquality", "true");

            byte[] file = File.ReadAllBytes(At("a.tga"));
            Assert.Equal(new byte[] { 46, 0, 2 }, file[..3]);
        }

        /// <summary>
        /// Fix 5 is outside 1-3 and bigfix 1 is under 2; each run prints its message and never
        /// creates the output folder.
        /// </summary>
        [Theory]
        [InlineData("Режим коррекции должен быть от 1 до 3", "png-to-tga", "-i", "images", "-o", "output", "-f", "5")]
        [InlineData("Пороговое значение цветов от 2 до 256", "png-to-tga", "-i", "images", "-o", "output", "-f", "1", "--bigfix", "1")]
        [InlineData("ImiToZEEP CLI версия v3.1", "--version")]
        public void ChecksAndVersionPrintAMessageAndConvertNothing(string message, params string[] args)
        {
            Images.WritePng(At("images", "set1", "a.png"));

            Assert.Contains(message, Run(args));
            Assert.False(Directory.Exists(At("output")));
        }
    }
}
