/*
 * Buffers a download's bytes in memory, returns them as a byte array or as UTF-8 text, and calls
 * the caller's callback once the download completes.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace GalvaRio.Network {
    public class TempDownloadHandler : DownloadHandlerScript {
        private UnityEngine.Events.UnityAction finishCallback = null;

        private MemoryStream memoryStream = null;

        public TempDownloadHandler(UnityEngine.Events.UnityAction finishedAction) {
            finishCallback = finishedAction;
            memoryStream = new MemoryStream();
        }

        protected override void CompleteContent() {
            base.CompleteContent();
            if(finishCallback != null)
                finishCallback.Invoke();

            // The callback runs before the buffer is disposed, so it sees the complete data.
            memoryStream.Dispose();
        }

        protected override bool ReceiveData(byte[] data, int dataLength) {
            // Each chunk is appended in arrival order.
            memoryStream.Write(data, 0, dataLength);
            return base.ReceiveData(data, dataLength);
        }

        protected override string GetText() {
            return System.Text.Encoding.UTF8.GetString(memoryStream.ToArray());
        }

        protected override byte[] GetData() {
            return memoryStream.ToArray();
        }

    }

}
