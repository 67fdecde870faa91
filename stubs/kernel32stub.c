/* Стенд kernel32.SetThreadExecutionState для Mono (dllmap в src/App.config):
   запрета сна системы здесь нет, возвращается прежнее состояние, как в Windows. */
static unsigned int state = 0x80000000u; /* ES_CONTINUOUS */

unsigned int SetThreadExecutionState(unsigned int flags)
{
    unsigned int prev = state;
    if (flags & 0x80000000u)
        state = flags;
    return prev;
}
