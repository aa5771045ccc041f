// Stand-in for UnityEngine.Android.Permission (the code imports UnityEngine.Android): every permission is granted.
namespace UnityEngine.Android
{
    public struct Permission
    {
        public static bool HasUserAuthorizedPermission(string permission) { return true; }
        public static void RequestUserPermission(string permission) { Debug.Log("Android: RequestUserPermission " + permission + ": granted"); }
    }
}
