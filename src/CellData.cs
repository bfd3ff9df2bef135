/*
 * Row data for the chat scroll, holding the chat entry, a measured size and a visibility flag; the
 * empty subclasses only mark the row kind.
 */
using UnityEngine;
public class CellData
{
    public int id;

    public float cellSize;

    public ChatData chatData;

    public bool isShow = true;
}

public class MineChatMessageData : CellData
{

}

public class TheirsChatMessageData : CellData
{

}

public class TheirsAudioMassageData : CellData
{

}

public class ChatTimeData : CellData
{

}

public class FirstData : CellData
{

}

public class ContentData : CellData
{

}
