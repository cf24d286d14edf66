/*
 * Gives out picture names by appending a per-kind counter: "Picture" yields "Picture1" and then
 * "Picture2", each new kind starts at 1, and Reset restarts every counter.
 */
using System.Collections.Generic;
using System.Drawing.Imaging;

namespace Melmevan.Excel {
    public class XlDrawingNameGenerator {
        Dictionary<string, int> PicNoDict { get; set; } = new Dictionary<string, int>();
        public void Reset() {
            PicNoDict = new Dictionary<string, int>();
        }

        public string NextPicName(string imgKind) {
            int no = PicNoDict.ContainsKey(imgKind) ? PicNoDict[imgKind] : 0;
            no++;
            PicNoDict[imgKind] = no;
            return imgKind + no.ToString();
        }
    }
}
