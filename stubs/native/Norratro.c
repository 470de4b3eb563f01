/* Stand-in for the structural engine library Norratro.dll, which is not rebuilt: each export
   that IDllImport.Connect looks up prints its name and arguments on one line and returns 0.
   QGetNorratroRcBitmap hands out a blank bitmap, since the engine's art is not here. */
#include <stdio.h>

#define SAY(...) (printf(__VA_ARGS__), putchar('\n'), fflush(stdout))

static unsigned blankBitmap[2 + 32 * 32];

void *QGetNorratroRcBitmap(unsigned resId, int large)
{
    SAY("QGetNorratroRcBitmap %u %d", resId, large);
    blankBitmap[0] = blankBitmap[1] = large ? 32 : 16;
    return blankBitmap;
}

int QStartSplashWnd(unsigned milliseconds) { SAY("QStartSplashWnd %u", milliseconds); return 0; }

int QStopSplashWnd(void) { SAY("QStopSplashWnd"); return 0; }

long long QStartupYjks(void *mainWindow) { SAY("QStartupYjks %p", mainWindow); return 0; }

long long QCloseupYjks(void) { SAY("QCloseupYjks"); return 0; }

long long QEnterNorratroStageSection(const char *projectPath, const char *labelIds, int enterType)
{
    SAY("QEnterNorratroStageSection %s %s %d", projectPath, labelIds, enterType);
    return 0;
}

long long QLeaveNorratroStageSection(void) { SAY("QLeaveNorratroStageSection"); return 0; }

long long QSetNorratroCurrentLabel(const char *labelId) { SAY("QSetNorratroCurrentLabel %s", labelId); return 0; }

int QRunNorratroCommand(const char *command, int typeKey, int transparent)
{
    SAY("QRunNorratroCommand %s %d %d", command, typeKey, transparent);
    return 0;
}

int QXmlCollectRibbonTab(const char *tabIds, unsigned char *xml, unsigned *length)
{
    SAY("QXmlCollectRibbonTab %s %u", tabIds, *length);
    return 0;
}
