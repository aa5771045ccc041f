using UnityEngine;

/// <summary>
/// The signed-in player as Facebook knows them: name, Facebook id and profile picture.
/// A struct, because FacebookLoginHandler fills the fields of a static copy that is never created.
/// </summary>
public struct UserInfo
{
    public string Name;
    public string fbId;
    public Sprite ProfilePic;
}
