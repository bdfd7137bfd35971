using System;

namespace AlnoZa.TaldeBex
{
    /// <summary>
    /// Delegate that receives a progress value as a double and hands an Int32 result back to
    /// whoever invokes it.
    /// </summary>
    public delegate Int32 OnProgressCallback(double dProgress);

    /// <summary>
    /// Delegate that reports a status code and an error code together, each as an Int32.
    /// </summary>
    public delegate Int32 OnStatusCallback(Int32 nStatus, Int32 nError);

    /// <summary>
    /// Mutable value type, so assigning or passing it copies the fields, and edits to a copy leave
    /// the source unchanged.
    /// </summary>
    public struct TEstimationItem
    {
        public int nAudioBitrate;
        public int nVideoBitrate;
        public double dDuration;
    }

    public struct TDVSVideoStreamOptions
    {
        public int nId;
        public int nIndex;
        public int nWidth;
        public int nHeight;
        public int nBitRate;
        public double dFrameRate;
        public int nPixelFormat;
        public int nNativeFormatType;
        public int nFormatType;
        public int nContainerType;
        public int nVideoCodecType;
    }

    /// <summary>
    /// Its fields start at zero until set, as for any struct.
    /// </summary>
    public struct TDVSAudioStreamOptions
    {
        public int nId;
        public int nIndex;
        public int nBitRate;
        public int nSampleRate;
        public int nChannels;
        public int nSampleFormat;
        public int nNativeFormatType;
        public int nFormatType;
    }

}
