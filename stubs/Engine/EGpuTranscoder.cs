// Stand-in for the native GPU transcoder's card kinds (no GPU transcoder here: the setting stays kGpu_None).
namespace AlnoZa.VideoFileToIPOD_EXTERN
{
    public enum EGpuTranscoder
    {
        kGpu_None,
        kGpu_CUDA,
        kGpu_ATI,
    }
}
