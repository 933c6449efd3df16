/*
 * Plain field holders describing activities and notices, each wrapped by an item class that pairs
 * the entry with a red-dot flag.
 */
using JsonFx.Json;

namespace Modules_Lobby
{
public class ActivityDetailData
{
	public string localName;
	public string chName;
	public int sort;
	public long showTimeStart;
	public long showTimeEnd;
	public long startTime;
	public long endTime;
	public int activityType;
	public JumpActionItem action;
	public string thumbnail;
	public string picture;
	public int iconStatus;
	public int id;
	public long createAt;
	public int periodId;
}

public class NoticeDetailData
{
	public int id;
	public string name;
	public long showTimeStart;
	public long showTimeEnd;
	public string thumbnail;
	public string picture;
	public int iconStatus;
	public int sort;
	public long createAt;
}

public class ActivityItemData
{
    public ActivityDetailData entity;
    /// <summary>
    /// Starts false, so an item shows no red dot until this is set.
    /// </summary>
    public bool hasRedDot = false;
}

public class NoticeItemData
{
    public NoticeDetailData entity;
    public bool hasRedDot = false;
}
}
