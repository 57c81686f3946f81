/*
 * Defines the nested records that HelpContent fills while it scans help text: topics, found links,
 * image hotspot areas, index search results and outline entries. HelpTopic objects are shared
 * between TopicMap, TopicIndex and the keyword sets, so a change to one is seen through all three.
 * HelpLink records point back to those topics. IndexEntry subclasses are sorted together by
 * SortString.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using SysRTF = System.Windows.Forms.RichTextBox;

partial class HelpContent
{
    #region Structure

    /// <summary>
    /// One link found in the text or in an image hotspot area, with the header topic and the level
    /// 2 subtopic it sits under.
    /// </summary>
    public struct HelpLink
    {
        #region State
        public LinkKind LinkType;
        public String LinkText;
        public String LinkName;
        public HelpTopic ContainedTopic;
        public HelpTopic ContainedSubTopic;
        public Boolean Reachable;
        /// <summary>
        /// For text links these give the offset and length of the displayed text part of the match;
        /// for hotspot links StartIndex is the area's offset key and Length is 0.
        /// </summary>
        public int StartIndex;
        public int Length;
        #endregion

        public override string ToString()
        {
            return String.Format( "[{0}:{1}|{2}]",
                ( LinkType == LinkKind.Application ) ? ( "@" ) : ( "0" ),
                LinkName,
                LinkText );
        }
    }

    public abstract class IndexEntry
    {
        #region Constructor
        protected IndexEntry() { }
        #endregion

        /// <summary>
        /// SearchIndex sorts keyword and topic entries together by this string.
        /// </summary>
        public abstract String SortString { get; }
    }

    public sealed class KeywordTopicEntry : IndexEntry
    {
        #region State
        public String TopicText;
        public String TopicName;
        public String Keyword;
        #endregion

        #region Constructor
        public KeywordTopicEntry( String keyword, String text, String name )
        {
            this.TopicText = text;
            this.TopicName = name;
            this.Keyword = keyword;
        }
        #endregion

        #region Properties
        public override string SortString
        {
            // Keyword "print" with topic "Setup" gives "print/Setup", which sorts right after the
            // plain "print" keyword entry, so topics follow their keyword.
            get { return String.Format( "{0}/{1}", Keyword, TopicText ); }
        }
        #endregion

        public override string ToString()
        {
            return String.Format( "TX: {0}", TopicText );
        }
    }

    public sealed class HelpTopic
    {
        public String Name;
        public String Text;
        public int Index;
        /// <summary>
        /// True for topic headers and false for level 2 topics; GetTopicAtIndex uses it to find the
        /// enclosing header.
        /// </summary>
        public Boolean Header;

        public HelpTopic( String name, String text, int index, bool header )
        {
            this.Name = name;
            this.Text = text;
            this.Index = index;
            this.Header = header;
        }
    }

    /// <summary>
    /// A polygon hotspot on an image; its points are fractions of the displayed image bounds.
    /// </summary>
    public struct LinkArea
    {
        public LinkKind LinkType;
        public String TooltipText;
        public String TopicName;
        public List<PointF> Points;

        public GraphicsPath Path()
        {
            GraphicsPath hotspotPath = new GraphicsPath();
            hotspotPath.AddPolygon( Points.ToArray() );
            return hotspotPath;
        }

        /// <summary>
        /// Scales first and then translates: point (0.5, 0.25) in a rectangle at (10, 20) sized
        /// 200x100 maps to (110, 45).
        /// </summary>
        public GraphicsPath Path( Rectangle resize )
        {
            GraphicsPath path = Path();

            Matrix matrix = new Matrix();
            matrix.Translate( (float) resize.Left, (float) resize.Y );
            matrix.Scale( (float) resize.Width, (float) resize.Height );
            path.Transform( matrix );

            return path;
        }
    }

    public sealed class KeywordEntry : IndexEntry
    {
        public String Keyword;

        public KeywordEntry( String k )
        {
            this.Keyword = k;
        }

        public override string SortString
        {
            get { return String.Format( "{0}", Keyword ); }
        }

        public override string ToString()
        {
            return Keyword;
        }
    }

    public struct OutlineEntry
    {
        public int Depth;
        public LinkKind LinkType;
        /// <summary>
        /// Null for plain outline items; a non-null Name gives the node a link icon.
        /// </summary>
        public String Name;
        public String Text;

        public OutlineEntry( int depth, String text )
        {
            Depth = depth;
            Text = text;
            Name = null;
            LinkType = LinkKind.None;
        }

        public OutlineEntry( int depth, String text, String name, LinkKind type )
        {
            Depth = depth;
            Text = text;
            Name = name;
            LinkType = type;
        }
    }

    public enum LinkKind
    {
        None,
        Topic,
        Application,
    }
    #endregion
}
