using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Drawing.Imaging;

using SysRTF = System.Windows.Forms.RichTextBox;

partial class HelpContent
{
    /// <summary>
    /// Links from the visible editor come first, then links from the working copy, then hotspot
    /// links.
    /// </summary>
    public IEnumerable<HelpLink> FindAllLinks( Boolean unreachableOnly )
    {
        // Build full list
        IEnumerable<HelpLink> items;
        if ( Editor != null )
            items = FindLinks( Editor, true ).Concat( FindLinks( TextEditor, false ) );
        else
            items = FindLinks( TextEditor, false );

        // Object area links are added to the text links
        return items.Concat( TopicHeaders() ).Where( e => !unreachableOnly || !e.Reachable );
    }

    private IEnumerable<HelpLink> TopicHeaders()
    {
        foreach ( KeyValuePair<int, List<LinkArea>> areaLinks in ObjectAreas )
        {
            foreach ( LinkArea link in areaLinks.Value )
            {
                // Was the topic found in the valid list
                bool linkReachable = TopicMap.ContainsKey( link.TopicName ) || ( link.LinkType == LinkKind.Application );

                // What topic contains the link?
                HelpTopic parentTopic = GetTopicAtIndex( areaLinks.Key, false );
                HelpTopic subTopic = null;
                if ( parentTopic != null )
                {
                    // Level 2 heading?
                    if ( !parentTopic.Header )
                    {
                        subTopic = parentTopic;
                        // A non-header topic becomes the sub-topic, and the nearest preceding
                        // header becomes the containing topic.
                        parentTopic = GetTopicAtIndex( areaLinks.Key, true );
                    }
                }

                // Its a valid item
                yield return new HelpLink
                {
                    LinkType = link.LinkType,
                    LinkText = link.TooltipText,
                    LinkName = link.TopicName,
                    ContainedTopic = parentTopic,
                    ContainedSubTopic = subTopic,
                    Reachable = linkReachable,
                    StartIndex = areaLinks.Key,
                    Length = 0,
                };
            }
        }
    }

    /// <summary>
    /// contents marks links from the visible editor. Their offsets do not map to the working copy,
    /// so no containing topic is reported for them.
    /// </summary>
    private IEnumerable<HelpLink> FindLinks( RichTextBoxBase textBox, bool contents )
    {
        // Find all help links 
        foreach ( Match match in textBox.MakeLinks( LinkRegex, new Int32[] { }, new Int32[] { } ) )
        {
            // What type of link is this?
            LinkKind type;
            String name, displayingText;

            // Is this a link?
            if ( ProcessLinkText( match.Value, out type, out name, out displayingText ) )
            {
                // Was the topic found in the valid list
                bool linkReachable = TopicMap.ContainsKey( name ) || ( type == LinkKind.Application );

                // What topic contains the link?
                HelpTopic containedTopic = GetTopicAtIndex( match.Index, false );
                HelpTopic containedSubTopic = null;
                if ( containedTopic != null )
                {
                    // Level 2 heading?
                    if ( !containedTopic.Header )
                    {
                        containedSubTopic = containedTopic;
                        containedTopic = GetTopicAtIndex( match.Index, true );
                    }
                }

                // Its a valid item
                yield return new HelpLink
                {
                    LinkType = type,
                    LinkText = displayingText,
                    LinkName = name,
                    ContainedTopic = ( contents ) ? ( null ) : ( containedTopic ),
                    ContainedSubTopic = containedSubTopic,
                    Reachable = linkReachable,
                    StartIndex = match.Groups[5].Index,
                    Length = match.Groups[5].Length,
                };
            }
        }
    }

    #region Utility Methods
    /// <summary>
    /// This returns the last topic starting at or before index, or with header set, the last header
    /// at or before it. It returns null if none precedes the index.
    /// </summary>
    public HelpTopic GetTopicAtIndex( int index, bool header )
    {
        HelpTopic entry = null;
        // The keys are ascending, so the loop can stop at the first key beyond the index.
        foreach ( int topicIndex in TopicIndex.Keys )
        {
            // Past?
            if ( topicIndex > index )
                break;

            // Always record if we don't need a header, but record header ones 
            // as normal ones when they arrive
            if ( !header || TopicIndex[ topicIndex ].Header )
                entry = TopicIndex[ topicIndex ];
        }

        return entry;
    }

    #endregion
}
