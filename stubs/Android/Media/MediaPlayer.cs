// Stand-in for android.media.MediaPlayer: there is no speaker, so Start logs which raw resource
// it would play ("MediaPlayer: play sound_11025_01"), naming the id from the app's Resource.Raw.
using System;
using System.Reflection;
using Android.Content;
using Android.Util;

namespace Android.Media
{
    public class MediaPlayer
    {
        private readonly string _name;

        private MediaPlayer(string name)
        {
            _name = name;
        }

        public static MediaPlayer Create(Context context, int resid)
        {
            return new MediaPlayer(ResourceName(resid));
        }

        public void Start()
        {
            Log.Info("MediaPlayer", "MediaPlayer: play " + _name);
        }

        public void Release()
        {
        }

        private static string ResourceName(int resid)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException)
                {
                    continue;
                }
                foreach (var type in types)
                {
                    if (type.Name != "Raw" || type.DeclaringType?.Name != "Resource")
                    {
                        continue;
                    }
                    foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                    {
                        if (field.IsLiteral && field.GetRawConstantValue() is int id && id == resid)
                        {
                            return field.Name;
                        }
                    }
                }
            }
            return "resource " + resid;
        }
    }
}
