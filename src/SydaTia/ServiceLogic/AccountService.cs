/*
 * Sends account changes to the API through BaseService<T> endpoints, each request model built from
 * the current App.UserName and App.Password. ChangePassword also refreshes the in-memory and
 * stored password after success. UploadUserLogo first shrinks large images with
 * CompressImageToAvalialeSize, which re-encodes through GetPicThumbnail and names the output via
 * GetImageExtension. Responses are judged by HandleResult.
 */
using SydaTia.Models;
using SydaTia.Models.Request;
using SydaTia.Models.Response;
using SydaTia.Service;
using SydaTia.ViewModels;

namespace SydaTia.ServiceLogic
{

    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Reflection;
    public class AccountService : BaseService
    {
        public AccountService()
        {
            // Installs the JSON serializer defaults before any request is built.
            Service.Bootstrap.Initialize();
        }
        /// <summary>
        /// 账户信息
        /// </summary>
        /// <param name="newName"></param>
        /// <param name="email"></param>
        /// <param name="statusCode"></param>
        public static bool ModifyUserInfo(string newName, string email, out string statusCode)
        {
            // As a static method this does not run the constructor, so the JSON defaults apply
            // only if Bootstrap.Initialize has already run, for example by constructing an
            // AccountService or AppService.
            using (var service = new BaseService<ResultWithData<DataModel>>("appapi/modifyUserInfoStrict"))
            {
                var modifyUserInfoModel = new ModifyUserInfoModel(App.UserName, App.Password);
                modifyUserInfoModel.NickName = newName;
                modifyUserInfoModel.Email = email;

                var result = service.PostData(modifyUserInfoModel);

                // statusCode receives the response status, or an empty string when no response
                // came back.
                if (result != null)
                    statusCode = result.Status;
                else
                    statusCode = string.Empty;
                return result.HandleResult();
            }
        }

        /// <summary>
        /// 账户信息
        /// </summary>
        /// <param name="oldPW"></param>
        /// <param name="newPW"></param>
        public bool ChangePassword(string oldPW, string newPW)
        {
            using (var service = new BaseService<ResultWithData<DataModel>>("appapi/changePassword"))
            {
                var changePasswordModel = new ChangePasswordModel(App.UserName, App.Password);


                // The old password is MD5-hashed before sending, while the new one goes out as
                // given.
                changePasswordModel.OldPassword = BaseTokenDataModel.MD5Hash(oldPW);
                changePasswordModel.NewPassword = newPW;

                if (service.PostData(changePasswordModel).HandleResult())
                {
                    // After success the in-memory password becomes the MD5 hash of the new one, so
                    // later requests built from App.Password carry it.
                    App.Password = BaseTokenDataModel.MD5Hash(newPW);
                    var autoLoginFlag = (!string.IsNullOrEmpty(Properties.Settings.Default.StoredUserName)
                        && !string.IsNullOrEmpty(Properties.Settings.Default.StoredPwd));
                    // The stored hash is rewritten when auto-login is on or when both a user name
                    // and a password are already stored; otherwise settings stay untouched.
                    if (Properties.Settings.Default.AutoLogin | autoLoginFlag)
                    {
                        Properties.Settings.Default.StoredPwd = App.Password; //更新已经存储的密码
                        Properties.Settings.Default.Save();
                    }
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// 账户信息
        /// </summary>
        /// <param name="imagePath"></param>
        public string UploadUserLogo(string imagePath)
        {
            using (var service = new BaseService<ResultWithData<ImageDataModel>>("appapi/uploadUserLogo"))
            {
                var postModel = new UploadUserLogoModel(App.UserName, App.Password);

                ResultWithData<ImageDataModel> response = null;
                // Opens the compressed copy, or the original when small enough or when compression
                // failed, read-only with read sharing, and closes it before the response is
                // checked.
                using (var fStream = File.Open(CompressImageToAvalialeSize(imagePath), FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var token = postModel.Token;
                    var timeStamp = postModel.TimeStamp;
                    response = service.UploadFile(fStream, postModel.LoginName, token, timeStamp);
                }

                // On success the response's ImgFile is returned, otherwise an empty string.
                if (response.HandleResult())
                {
                    return response.Data.ImgFile;
                }

                return "";
            }
        }

        /// <summary>
        /// 账户信息
        /// </summary>
        public string GetUserLogo()
        {
            using (var service = new BaseService<ResultWithData<ImageDataModel>>("appapi/getUserLogo"))
            {
                var postModel = new BaseTokenDataModel(App.UserName, App.Password);
                ResultWithData<ImageDataModel> response = service.GetData(postModel);

                if (response.HandleResult())
                {
                    return response.Data.ImgFile;
                }

                return "";
            }
        }

        /// <summary>
        /// 账户信息
        /// </summary>
        /// <param name="vModel"></param>
        public bool ModifyConfRoom(ZSConfModel vModel)
        {
            using (var service = new BaseService<SimpleResult>("appapi/zsconfModify"))
            {
                // Each boolean option maps to its enum's Yes or No value and is sent as that
                // value's integer.
                var postModel = new ZSConfDataModel(App.UserName, App.Password)
                {
                    OptionJbh = (int)(vModel.OptionJbh ? OptionJbhStatus.Yes : OptionJbhStatus.No),
                    OptionVideoHost = (int)(vModel.OptionVideoHost ? OptionVideoHostStatus.Yes : OptionVideoHostStatus.No),
                    OptionVideoParticipants = (int)(vModel.OptionVideoParticipants ? OptionVideoParticipantsStatus.Yes : OptionVideoParticipantsStatus.No),
                    HostKey = vModel.HostKey,
                    MeetingNumber = vModel.MeetingNumber
                };

                return service.PostData(postModel).HandleResult();
            }
        }

        /// <summary>
        /// 压缩图片到可用大小
        /// </summary>
        /// <param name="imagePath">图片路径</param>
        /// <param name="compressRatio">压缩质量</param>
        /// <returns></returns>
        public string CompressImageToAvalialeSize(string imagePath,
            int compressRatio = 70)
        {
            // Files of 256 KB (262144 bytes) or less come back unchanged. Larger ones are
            // re-encoded into avatar.<format name> under BrisaLinInitTask.AppPath, replacing any
            // earlier copy, with quality dropping by 10 while the output stays too large: 70, 60,
            // and so on down to 10 and finally 0, at most eight encodes. The last output is
            // returned even if still over the limit.
            FileInfo imageFileInfo = new FileInfo(imagePath);
            string compressedPath = "";
            if (imageFileInfo.Length > 256 * 1024)
            {
                Image avatarImage = Image.FromFile(imagePath);
                var avatarImageExtension = GetImageExtension(avatarImage);
                avatarImage.Dispose();
                // GetImageExtension yields a property name such as "Png", giving "avatar.Png"; an
                // unmatched format gives plain "avatar".
                compressedPath = Path.Combine(BrisaLinInitTask.AppPath, string.IsNullOrEmpty(avatarImageExtension) ? "avatar" : "avatar." + avatarImageExtension);
                if (File.Exists(compressedPath))
                {
                    File.Delete(compressedPath);
                }
            }

            if (!string.IsNullOrEmpty(compressedPath))
            {
                // If encoding fails, the original path is returned and the upload proceeds with
                // the uncompressed file.
                if (!GetPicThumbnail(imagePath, compressedPath, compressRatio))
                {
                    return imagePath;
                }
                FileInfo fileInfo = new FileInfo(compressedPath);
                if (fileInfo.Length > 256 * 1024 && compressRatio >= 10)
                {
                    // Each retry starts again from the original image, not from the previous
                    // output.
                    return CompressImageToAvalialeSize(imagePath, compressRatio - 10);
                }
                imagePath = compressedPath;
            }
            return imagePath;
        }

        //图片压缩时获取编码信息
        public static bool GetPicThumbnail(string sFile, string outPath, int quality)
        {
            // Loading happens outside the try, so an unreadable file throws to the caller instead
            // of returning false.
            System.Drawing.Image im = System.Drawing.Image.FromFile(sFile);
            ImageFormat tFormat = im.RawFormat;
            EncoderParameters ep = new EncoderParameters();
            long[] qy = new long[1];
            qy[0] = quality;//设置压缩的比例1-100 
            EncoderParameter eParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, qy);
            ep.Param[0] = eParam;
            try
            {
                ImageCodecInfo[] arrayICI = ImageCodecInfo.GetImageEncoders();
                ImageCodecInfo jpegICIinfo = null;
                for (int x = 0; x < arrayICI.Length; x++)
                {
                    // The first encoder described as "JPEG" is used, so the output is JPEG
                    // whatever the source format; without one the image is saved in its own format
                    // and the quality setting is unused.
                    if (arrayICI[x].FormatDescription.Equals("JPEG"))
                    {
                        jpegICIinfo = arrayICI[x];
                        break;
                    }
                }
                if (jpegICIinfo != null)
                {
                    im.Save(outPath, jpegICIinfo, ep);//outPath是压缩后的新路径 
                }
                else
                {
                    im.Save(outPath, tFormat);
                }
                // Any save error returns false, and the image is disposed in every case so the
                // source file is released.
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                im.Dispose();
            }
        }

        /// <summary>
        /// Reflects over the public static ImageFormat properties such as Png and Jpeg and returns
        /// the name of the one whose Guid matches the image's raw format, or an empty string when
        /// none does.
        /// </summary>
        public string GetImageExtension(Image p_Image)
        {
            // Get image format extension from PropertyInfo
            PropertyInfo[] infos = typeof(ImageFormat).GetProperties(BindingFlags.Static | BindingFlags.Public);
            for (int i = 0; i != infos.Length; ++i)
            {
                var value = (ImageFormat)infos[i].GetValue(null, null);
                if (value.Guid.Equals(p_Image.RawFormat.Guid))
                    return infos[i].Name;
            }

            return "";
        }
    }
}
