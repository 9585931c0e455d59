/*
 * Base for chat-log rows: SetDisp caches child components, then stores the message, then lets the
 * subclass fill its view. Subclasses report their height through GetMessageSize and take a
 * vertical position in SetLayout.
 */
using UnityEngine;
public abstract class MessageNodeBase : MonoBehaviour
{
    protected const float SizeTextLine = 62f;
    protected const float SizeTextMessage = 50f;
    public abstract float GetMessageSize();
    public abstract void SetLayout( float height );
    protected abstract void GetComponentCache();
    protected abstract void Disp();
    //=====================================================
    public MessageData _MessageData { get; private set; }
    //=====================================================
    public void SetDisp( MessageData data )
    {
        GetComponentCache();
        _MessageData = data;
        Disp();
    }
    /// <summary>
    /// One line is always added to the counted lines, so a CountLine result of 2 gives 62 * 3 + 50
    /// = 236.
    /// </summary>
    protected float GetSizeFromTextLine( string text )
    {
        int line = text.CountLine();
        line++;
        return SizeTextLine * line + SizeTextMessage;
    }
}
