/*
 * Loads a song's KML text, audio player, background and icon, each from one of two places chosen
 * by the file's Source. FileInfoSource.Id means a bundled Android resource or asset found by Name;
 * any other source means a file read through the supplied file system. GetResourceID turns a name
 * into a resource id by reflection and returns 0 when no field matches; on 0 the background loader
 * does nothing and the icon loader shows a default cover. Only the two image loaders catch
 * file-read failures, logging them through Logs.Critical; GetKml and GetMediaPlayer let exceptions
 * propagate.
 */
using System.IO;
using System.Reflection;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Widget;
using Cyrodor.FileSystem.Android.Implementation;
using Stingray.Logging.API;
using Cyrodor.FileSystem;
using Android.Graphics;
using Android.Net;

namespace ZenroVik.Android.Implementations
{
    public static class ResourcesUtils
    {
        /// <summary>
        /// Built-in KML is read from Assets by Name alone, with no directory, while stored KML goes
        /// through the file system. The reader disposes the asset stream once read.
        /// </summary>
        public static string GetKml(Context context, FileInfoAndroid kml, IFileSystem fileSystem)
        {
            if (kml.Source != FileInfoSource.Id)
            {
                return fileSystem.ReadFileAsString(kml);
            }

            using (var reader = new StreamReader(context.Assets.Open(kml.Name)))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// MediaPlayer.Create returns null when it cannot create the player, so callers must handle
        /// a null result from either branch.
        /// </summary>
        public static MediaPlayer GetMediaPlayer(Context activityContext, FileInfoAndroid mediaFileInfo, FileSystemAndroid fileSystem)
        {
            MediaPlayer result;
            if (mediaFileInfo.Source == FileInfoSource.Id)
            {
                // For bundled audio, Name must equal a field of Resource.Raw; when none does, 0 is
                // passed straight on to MediaPlayer.Create.
                var resourceId = GetResourceID(typeof(Resource.Raw), mediaFileInfo.Name);
                result = MediaPlayer.Create(activityContext, resourceId);
            }
            else
            {
                result = MediaPlayer.Create(activityContext, Uri.Parse("file://" + fileSystem.GetFullFilePath(mediaFileInfo)));
            }

            return result;
        }

        /// <summary>
        /// Reads a public static field of the given generated resource class by its exact,
        /// case-sensitive name; GetValue(null) works because the field is static. A name with no
        /// such field returns 0, which is not a valid Android resource id, so callers treat 0 as
        /// not found. A field that exists but is not an int makes the cast throw.
        /// </summary>
        public static int GetResourceID(System.Type type, string name)
        {
            int result = 0;
            FieldInfo fieldInfo = type.GetField(name);
            if (fieldInfo != null)
            {
                result = (int)(fieldInfo.GetValue(null));
            }

            return result;
        }

        public static void LoadSongBackground(ImageView backgroundView, FileInfoAndroid background, FileSystemAndroid fileSystem)
        {
            if (background.Source == FileInfoSource.Id)
            {
                int resId = GetResourceID(typeof(Resource.Drawable), background.Name);
                // A bundled background that cannot be found leaves the view's current image in
                // place instead of clearing it.
                if (resId != 0)
                {
                    backgroundView.SetImageResource(resId);
                }
            }
            else
            {
                // Exceptions from reading or decoding are logged and swallowed, so the view keeps
                // whatever it showed before.
                try
                {
                    using (var stream = fileSystem.ReadFileAsStream(background))
                    {
                        Drawable drawable = Drawable.CreateFromStream(stream, null);
                        backgroundView.SetImageDrawable(drawable);
                    }
                }
                catch (System.Exception exception)
                {
                    Logs.Critical("Couldn't load the background, the following error occured: " + exception.Message, "LoadSongBackground");
                }
            }
        }

        public static void LoadSongIcon(Context context, ImageView viewToAttach, FileInfoAndroid fileinfo, FileSystemAndroid fileSystem)
        {
            // A null file info leaves the view unchanged.
            if (fileinfo != null)
            {
                if (fileinfo.Source == FileInfoSource.Id)
                {
                    int resourceID = GetResourceID(typeof(Resource.Drawable), fileinfo.Name);
                    Drawable drawable;
                    if (resourceID != 0)
                    {
                        // The GetDrawable overload that takes a Theme exists only from Lollipop
                        // on, so older versions use the single-argument form.
                        drawable = (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop) ? context.Resources.GetDrawable(resourceID, context.Theme) : context.Resources.GetDrawable(resourceID);
                        viewToAttach.SetImageDrawable(drawable);
                    }
                    else
                    {
                        Drawable defaultCover = (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop) ? context.Resources.GetDrawable(Resource.Drawable.defaut_album_cover, context.Theme) : context.Resources.GetDrawable(Resource.Drawable.defaut_album_cover);
                        viewToAttach.SetImageDrawable(defaultCover);
                    }
                }
                else
                {
                    try
                    {
                        using (var iconInputStream = fileSystem.ReadFileAsStream(fileinfo))
                        {
                            // BitmapFactory.DecodeStream returns null for undecodable data instead
                            // of throwing, so that case is sent to the default cover below.
                            Bitmap bitmap = BitmapFactory.DecodeStream(iconInputStream);
                            if (bitmap == null)
                            {
                                throw new InvalidDataException("The icon " + fileinfo.Name + " could not be decoded.");
                            }
                            BitmapDrawable bitmapDrawable = new BitmapDrawable(bitmap);
                            viewToAttach.SetImageDrawable(bitmapDrawable);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Logs.Critical(ex.Message, "LoadSongIcon");
                        // Any failure in the file branch, including the decode failure thrown
                        // above, ends with the default cover shown.
                        Drawable defaultCover = (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop) ? context.Resources.GetDrawable(Resource.Drawable.defaut_album_cover, context.Theme) : context.Resources.GetDrawable(Resource.Drawable.defaut_album_cover);
                        viewToAttach.SetImageDrawable(defaultCover);
                    }
                }
            }
        }
    }
}
