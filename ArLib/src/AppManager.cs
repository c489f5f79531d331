/*
 * Process-wide static state: the loader and border UI objects, a start flag and a base content
 * address.
 */
using UnityEngine;
namespace ArLib
{
    public static class AppManager
    {
        public static GameObject LoaderImage;
        public static GameObject BorderImage;
        public static bool appStarted = false;

        public static string base_url = "https://arcontent.example/integer/8ar/";
    }
}
