/*
 * Serializable containers for a list of bot users and each user's fields.
 */
using System;

[Serializable]
public class BotUserListModal
{
    public BotUserModal[] users;
}

[Serializable]
public class BotUserModal
{
    public string name;
    public string sessionPath;
    public int baseValue;
    public int intel;
}
