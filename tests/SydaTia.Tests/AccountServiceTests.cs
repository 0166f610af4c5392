using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using SydaTia.ServiceLogic;
using Xunit;

namespace SydaTia.Tests
{
    /// <summary>
    /// The avatar upload's compression: a picture over 256 KB is saved again as JPEG, at lower quality each time.
    /// </summary>
    public class AccountServiceTests
    {
        [Fact]
        public void PictureThatStaysOver256KBStillGivesAFileToUpload()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
            // 4400×4400 random-noise pixels compress badly as JPEG, so the file stays over 256 KB
            // even at the lowest quality tried.
            using (var picture = new Bitmap(4400, 4400, PixelFormat.Format24bppRgb))
            {
                BitmapData data = picture.LockBits(new Rectangle(0, 0, picture.Width, picture.Height), ImageLockMode.WriteOnly, picture.PixelFormat);
                byte[] noise = new byte[data.Stride * data.Height];
                // Seed 1 gives the same noise, and so the same file sizes, on every run.
                new Random(1).NextBytes(noise);
                Marshal.Copy(noise, 0, data.Scan0, noise.Length);
                picture.UnlockBits(data);
                picture.Save(path, ImageFormat.Jpeg);
            }

            string compressed = new AccountService().CompressImageToAvalialeSize(path);

            // A new file is returned even when no quality brought it under the limit.
            Assert.NotEqual(path, compressed);
            Assert.True(new FileInfo(compressed).Length > 256 * 1024);
        }
    }
}
