/*
 * Plain data shapes for an HTTP JSON reply: a success flag, status code, time value, and a nested
 * file record whose string fields hold name, size, state, play length and two URLs.
 */
namespace AudioClips.DeskTop.NF.Help
{
    public class HttpResult
    {
        public bool succ { get; set; }

        public int statusCode { get; set; }

        public HttpFileInfo data { get; set; }

        public long time { get; set; }
    }

    public class HttpFileInfo
    {
        public string fileName { get; set; }

        public string fileSize { get; set; }

        public string state { get; set; }

        public string playLength { get; set; }

        public string url { get; set; }

        public string voicesUrl { get; set; }
    }
}
