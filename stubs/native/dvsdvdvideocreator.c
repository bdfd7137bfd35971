/* Stand-in for the native DVD creator dvsdvdvideocreator.dll (libdvsdvdvideocreator.so): start() encodes each movie with ffmpeg and authors a VIDEO_TS folder with dvdauthor. */
#include <signal.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <sys/wait.h>

typedef struct { int nAudioBitrate, nVideoBitrate; double dDuration; } TEstimationItem;
typedef struct { int nId, nIndex, nWidth, nHeight, nBitRate; double dFrameRate;
                 int nPixelFormat, nNativeFormatType, nFormatType, nContainerType, nVideoCodecType; } TDVSVideoStreamOptions;
typedef struct { int nId, nIndex, nBitRate, nSampleRate, nChannels, nSampleFormat, nNativeFormatType, nFormatType; } TDVSAudioStreamOptions;
typedef int (*ProgressFn)(double);
typedef int (*StatusFn)(int, int);

#define MAX_MOVIES 256
#define STATUS_ERROR 6
static struct { char *file; TDVSVideoStreamOptions v; TDVSAudioStreamOptions a; } movies[MAX_MOVIES];
static int movieTotal, pal;
static char *outDir, *tmpDir;
static ProgressFn onProgress;
static StatusFn onStatus;
static volatile int cancelled;
static volatile pid_t child;

static char *copy(const char *s) { return s ? strdup(s) : NULL; }

int movieClear(void)
{
    for (int i = 0; i < movieTotal; i++) free(movies[i].file);
    movieTotal = 0;
    return 0;
}

int create(void) { movieClear(); pal = 0; cancelled = 0; return 0; }
int destroy(void) { movieClear(); free(outDir); free(tmpDir); outDir = tmpDir = NULL; return 0; }
int setOutputDirectory(const char *dir) { free(outDir); outDir = copy(dir); return 0; }
int setTmpDirectory(const char *dir) { free(tmpDir); tmpDir = copy(dir); return 0; }
int setDvdAuthorDirectory(const char *dir) { return 0; } /* dvdauthor is found on the PATH */
int setPal(int isPal) { pal = isPal; return 0; }
int setProgressDelegate(ProgressFn fn) { onProgress = fn; return 0; }
int setStatusDelegate(StatusFn fn) { onStatus = fn; return 0; }
int movieCount(int *count) { *count = movieTotal; return 0; }

int movieAdd(const char *file, int *id)
{
    if (movieTotal == MAX_MOVIES) return 1;
    memset(&movies[movieTotal], 0, sizeof movies[0]);
    movies[movieTotal].file = copy(file);
    *id = movieTotal++;
    return 0;
}

int addOutputVideoFormat(int id, int inStream, TDVSVideoStreamOptions o)
{
    if (id < 0 || id >= movieTotal) return 1;
    movies[id].v = o;
    return 0;
}

int addOutputAudioFormat(int id, int inStream, TDVSAudioStreamOptions o)
{
    if (id < 0 || id >= movieTotal) return 1;
    movies[id].a = o;
    return 0;
}

/* Bit rates in kbit/s, durations in seconds. */
int getEstimationSizeKB(TEstimationItem *items, int size, int isPal, int *kb)
{
    double total = 0;
    for (int i = 0; i < size; i++)
        total += (items[i].nAudioBitrate + items[i].nVideoBitrate) * 1000.0 / 8 * items[i].dDuration;
    *kb = (int)(total / 1024);
    return 0;
}

/* Runs argv; each line of its output goes to onLine. Returns the exit code (-1 when it could not run). */
static int run(char *const argv[], void (*onLine)(const char *, void *), void *ctx)
{
    int fds[2];
    if (pipe(fds)) return -1;
    pid_t pid = fork();
    if (pid == 0) {
        dup2(fds[1], 1);
        close(fds[0]);
        close(fds[1]);
        execvp(argv[0], argv);
        _exit(127);
    }
    close(fds[1]);
    if (pid < 0) { close(fds[0]); return -1; }
    child = pid;
    FILE *out = fdopen(fds[0], "r");
    char line[4096];
    while (fgets(line, sizeof line, out))
        if (onLine) onLine(line, ctx);
    fclose(out);
    int st;
    waitpid(pid, &st, 0);
    child = 0;
    return WIFEXITED(st) ? WEXITSTATUS(st) : -1;
}

static void readDuration(const char *line, void *ctx) { *(double *)ctx = atof(line); }

struct step { int index; double duration; };

/* ffmpeg -progress lines: out_time_us=N. Encoding takes 90% of the job, authoring the rest. */
static void encodeProgress(const char *line, void *ctx)
{
    struct step *s = ctx;
    if (strncmp(line, "out_time_us=", 12) || !onProgress || s->duration <= 0) return;
    double part = atof(line + 12) / 1e6 / s->duration;
    if (part < 0) part = 0;
    if (part > 1) part = 1;
    onProgress(0.9 * (s->index + part) / movieTotal);
}

static int fail(int code)
{
    if (onStatus) onStatus(STATUS_ERROR, code);
    return code;
}

int start(void)
{
    cancelled = 0;
    if (!movieTotal || !outDir) return fail(1);
    setenv("VIDEO_FORMAT", pal ? "PAL" : "NTSC", 1); /* read by dvdauthor */
    const char *work = tmpDir ? tmpDir : outDir;
    char **mpgs = calloc(movieTotal, sizeof *mpgs);
    int rc = 0;
    for (int i = 0; i < movieTotal && !rc && !cancelled; i++) {
        char vb[32] = "", ab[32] = "", ac[16] = "";
        struct step s = { i, 0 };
        char *probe[] = { "ffprobe", "-v", "error", "-show_entries", "format=duration", "-of", "csv=p=0", movies[i].file, NULL };
        run(probe, readDuration, &s.duration);
        mpgs[i] = malloc(strlen(work) + 32);
        sprintf(mpgs[i], "%s/movie%03d.mpg", work, i);
        char *argv[32] = { "ffmpeg", "-v", "error", "-nostdin", "-nostats", "-progress", "pipe:1", "-y",
                           "-i", movies[i].file, "-target", pal ? "pal-dvd" : "ntsc-dvd" };
        int n = 12;
        if (movies[i].v.nBitRate > 0) { snprintf(vb, sizeof vb, "%dk", movies[i].v.nBitRate > 9000 ? 9000 : movies[i].v.nBitRate); argv[n++] = "-b:v"; argv[n++] = vb; }
        if (movies[i].a.nBitRate > 0) { snprintf(ab, sizeof ab, "%dk", movies[i].a.nBitRate); argv[n++] = "-b:a"; argv[n++] = ab; }
        if (movies[i].a.nChannels > 0) { snprintf(ac, sizeof ac, "%d", movies[i].a.nChannels > 6 ? 6 : movies[i].a.nChannels); argv[n++] = "-ac"; argv[n++] = ac; }
        argv[n++] = mpgs[i];
        argv[n] = NULL;
        rc = run(argv, encodeProgress, &s);
    }
    if (!rc && !cancelled) {
        /* dvdauthor adds title sets to a VIDEO_TS already there: the DVD made before is replaced. */
        char *videoTs = malloc(strlen(outDir) + 16);
        sprintf(videoTs, "%s/VIDEO_TS", outDir);
        char *rm[] = { "rm", "-rf", videoTs, NULL };
        run(rm, NULL, NULL);
        free(videoTs);
        char **argv = calloc(movieTotal + 8, sizeof *argv);
        int n = 0;
        argv[n++] = "dvdauthor"; argv[n++] = "-o"; argv[n++] = outDir; argv[n++] = "-t";
        for (int i = 0; i < movieTotal; i++) argv[n++] = mpgs[i];
        argv[n] = NULL;
        rc = run(argv, NULL, NULL);
        char *toc[] = { "dvdauthor", "-o", outDir, "-T", NULL };
        if (!rc && !cancelled) rc = run(toc, NULL, NULL);
        free(argv);
    }
    for (int i = 0; i < movieTotal; i++) {
        if (mpgs[i]) unlink(mpgs[i]);
        free(mpgs[i]);
    }
    free(mpgs);
    if (cancelled) return 0;
    if (rc) return fail(rc);
    if (onProgress) onProgress(1.0);
    return 0;
}

int cancel(void)
{
    cancelled = 1;
    if (child > 0) kill(child, SIGTERM);
    return 0;
}
