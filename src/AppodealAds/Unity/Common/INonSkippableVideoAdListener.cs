/*
 * Declares callbacks for non-skippable video load, failure, show, finish and close, where close
 * passes a finished flag.
 */
namespace AppodealAds.Unity.Common
{
    public interface INonSkippableVideoAdListener
    {
        void onNonSkippableVideoLoaded ();
        void onNonSkippableVideoFailedToLoad ();
        void onNonSkippableVideoShown ();
        void onNonSkippableVideoFinished ();
        void onNonSkippableVideoClosed (bool finished);
    }
}
