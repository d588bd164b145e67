/*
 * A FileDownloader that is finished and successful from construction, used when the file is
 * already cached. Its empty StartLoad overrides the one the base constructor calls, so it creates
 * no temp path, runs no coroutine and moves no file.
 */
using System.Collections;


using UnityEngine;
namespace GalvaRio.Network
{
    public class FileDownloaderFinishStub : FileDownloader
    {
        #region Constructor

        public FileDownloaderFinishStub(string _url, string _localPath, string _fileName, MonoBehaviour _context) : base(_url, _localPath, _fileName, _context)
        {
            started = finished = success = true;
            progress = 100;
        }
        #endregion

        public override void CancelLoad()
        {}

        protected override IEnumerator StatusUpdate()
        {
            yield return null;
        }

        protected override void StartLoad()
        {}

        protected override void LoadFinished()
        {}
    }
}
