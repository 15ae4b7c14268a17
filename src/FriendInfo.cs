/*
 * Holds a friend's name, online flag and room name, and turns them into a one-line status.
 */
using System;

public class FriendInfo
{
    public string Name { get; protected internal set; }

    public bool IsOnline { get; protected internal set; }

    public string Room { get; protected internal set; }

    /// <summary>
    /// Both checks are needed: an offline friend with a leftover room name does not count as in a
    /// room.
    /// </summary>
    public bool IsInRoom { get { return this.IsOnline && !String.IsNullOrEmpty(this.Room); } }


    public override string ToString()
    {
        return string.Format("{0}\t is: {1}", this.Name, this.IsOnline ? (this.IsInRoom ? "playing" : "on master") : "offline");
    }
}
