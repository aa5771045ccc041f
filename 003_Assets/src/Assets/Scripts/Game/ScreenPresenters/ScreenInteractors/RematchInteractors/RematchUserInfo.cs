using UnityEngine;

/// <summary>
/// What the rematch scene shows of one player: name, score (Cricket, "runs/wickets") and picture.
/// </summary>
public class RematchUserInfo
{
    public string Name = string.Empty;
    public string score = string.Empty;
    public Sprite ProfilePic;
}
