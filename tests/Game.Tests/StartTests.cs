/*
 * Boots the game through GameHost, runs frames and checks two things: a setting changed in one run
 * is read back by the next, and the file log behaves as expected. For the log, that means one file
 * per category, a single warning when a file cannot be written, pruning of old files and a
 * rollover past a size limit. Each test creates its host in a using block, so disposing it ends
 * the run. DataPath, from the base class, is the folder the Logs directory is read from.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Host;
using SongsOfConquest;
using SongsOfConquest.Client.Settings;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests : BootTest
    {
        [Fact]
        public void Start_BootsTicksDisposesAndASecondRunFindsTheFirstOnesData()
        {
            using (var host = new GameHost())
            {
                // Installed lists the installers the host ran; the client project installer must
                // be among them.
                Assert.Contains("ClientProjectInstaller", host.Installed);
                host.RunFrames(5);
                // Five frames driven from a fresh boot read as a frame count of exactly 5.
                Assert.Equal(5, Time.frameCount);
                // Set inside the first host, so that the value has to outlive this host's disposal
                // to be seen by the second run.
                host.Resolve<IClientSettings>().TargetFramerate = 30;
            }

            // Resets the frame driver between the two boots, so the second run starts the way the
            // first did.
            FrameDriver.Reset();
            using (var host = new GameHost())
            {
                Assert.Equal(30, host.Resolve<IClientSettings>().TargetFramerate);
            }
        }

        [Fact]
        public void FileLog_WritesEachCategoryAndCapturesUnityLogs()
        {
            using (var host = new GameHost())
            {
                // One entry per level, one of them in another category, plus a Unity log that the
                // file log is expected to capture.
                var log = host.Resolve<ILog>();
                log.Info("hello");
                log.Warning("careful");
                log.Error("broken", LogCategory.Platform);
                Debug.Log("from unity");

                Assert.True(log.TryGetCurrentLogFile(out var bytes, LogCategory.Default));
                var text = Encoding.UTF8.GetString(bytes);
                // Info lines carry no level label, so the match is on the closing bracket before
                // the message; warnings and errors carry 'WARNING! - ' and 'ERROR! - '.
                Assert.Contains("] hello", text);
                Assert.Contains("WARNING! - careful", text);
                Assert.Contains("Unity Log - from unity", text);
                Assert.True(log.TryGetCurrentLogFile(out bytes, LogCategory.Platform));
                Assert.Contains("ERROR! - broken", Encoding.UTF8.GetString(bytes));
                // A first run has no earlier Platform file to read.
                Assert.False(log.TryGetPreviousLogFile(out _, LogCategory.Platform));

                // A log file that cannot be written is reported once, and the game goes on.
                var current = Directory.GetFiles(Path.Combine(DataPath, "Logs"), "Default_*").Single();
                // Replacing the current file with a directory of the same name makes every write
                // to that path fail.
                File.Delete(current);
                Directory.CreateDirectory(current);
                var warnings = 0;
                // Counts only the warning text the log raises for a failed write.
                LogCallback count = (message, _, type) => warnings += message == "Unable to write to log file" ? 1 : 0;
                Application.logMessageReceived += count;
                // Two failed writes, one direct and one captured from Unity, must raise a single
                // warning between them.
                log.Info("lost");
                Debug.Log("lost too");
                Application.logMessageReceived -= count;
                Assert.Equal(1, warnings);
                // Once the path is writable again, the next line lands in a file at that same
                // path.
                Directory.Delete(current);
                log.Info("back");
                Assert.Contains("] back", File.ReadAllText(current));
            }

            var files = Directory.GetFiles(Path.Combine(DataPath, "Logs"));
            // After disposal there is one file per LogCategory value, and the write failure left
            // no extra file behind.
            Assert.Equal(Enum.GetValues(typeof(LogCategory)).Length, files.Length);
        }

        [Fact]
        public void FileLog_KeepsTheNewestNineFilesAndReadsThePreviousOne()
        {
            var logs = Directory.CreateDirectory(Path.Combine(DataPath, "Logs")).FullName;
            // Twelve seeded Default files, an hour apart: i = 0 is 20 hours old and i = 11 is 9
            // hours old.
            for (var i = 0; i < 12; i++)
            {
                var old = Path.Combine(logs, $"Default_old{i:00}.txt");
                File.WriteAllText(old, $"old {i}");
                File.SetLastWriteTime(old, DateTime.Now.AddHours(i - 20));
            }

            using (var host = new GameHost())
            {
                // Counts every file in the folder, whatever its category.
                Assert.Equal(9, Directory.GetFiles(logs).Length);
                Assert.True(host.Resolve<ILog>().TryGetPreviousLogFile(out var previous, LogCategory.Default));
                // The previous file is the most recently written of the seeded ones, old11.
                Assert.Equal("old 11", Encoding.UTF8.GetString(previous));
            }
        }

        [Fact]
        public void FileLog_StartsANewFilePast150Kb()
        {
            using (var host = new GameHost())
            {
                var log = host.Resolve<ILog>();
                // File names have one-second resolution.
                System.Threading.Thread.Sleep(1100);
                // 100 lines of 2000 characters come to about 200,000 bytes, past the 150 KB limit,
                // so exactly one rollover is expected.
                var line = new string('x', 2000);
                for (var i = 0; i < 100; i++)
                {
                    log.Info(line, LogCategory.ModIO);
                }

                // The file system's clock is coarse: let the new file be written later than the old one.
                System.Threading.Thread.Sleep(50);
                // Written after the rollover, so the full file becomes the previous one.
                log.Info("after", LogCategory.ModIO);
                var files = Directory.GetFiles(Path.Combine(DataPath, "Logs"), "ModIO_*");
                Assert.Equal(2, files.Length);
                Assert.True(log.TryGetPreviousLogFile(out var previous, LogCategory.ModIO));
                // The closed file records why it was closed.
                Assert.Contains("Log file has grown too large", Encoding.UTF8.GetString(previous));
            }
        }
    }
}
