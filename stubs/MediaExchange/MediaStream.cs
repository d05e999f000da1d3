// Stand-in for the host program's interface assembly (Obvivia.Interfaces.MediaExchange), which
// can't be had here: only the members that the connector calls.
using System.Drawing;

namespace Obvivia.Interfaces.MediaExchange
{
    public enum MediaInvokeGroup
    {
        Community, Photos
    }

    public enum InvokeStreamDirection
    {
        In, Out
    }

    /// <summary>
    /// A photo passed between host and connector; Location is where its bytes are fetched.
    /// </summary>
    public class MediaStream
    {
        public string Filename;
        public string ContentType;
        public string Caption;
        public string Description;
        public string Location;
    }

    public class InvokeRequestMessage
    {
        public string InvokePoint;
        public string OperationID;
        public MediaStream[] Streams;
    }

    public class MediaInvokePoint
    {
        public readonly string ID;
        public string Title;
        public string Description;
        public MediaInvokeGroup SinkGroup;
        public InvokeStreamDirection Direction;
        public Bitmap Icon;

        public MediaInvokePoint(string TargetID)
        {
            ID = TargetID;
        }

        public void SetIcon(Bitmap Target)
        {
            Icon = Target;
        }
    }
}
