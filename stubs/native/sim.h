/* Stand-in support, not vendor code: the simulated hardware shared by the native stand-ins.
 * Hardware file (INI-like, [section] and key=value): env GVSIM_HARDWARE, default hardware.txt
 * in the stand-in's own folder or its GvDll\ sub-folder. Values set through a stand-in are kept in a
 * state file (env GVSIM_STATE, default state.txt beside the hardware file), read before the
 * hardware file, so another process (a stand-in program) sees them too. Every set/apply call
 * appends a line to the call log (env GVSIM_LOG, default calls.log beside the hardware file). */
#ifndef SIM_H
#define SIM_H
/* value of key in section (state first, then hardware); NULL when absent. Returns a static buffer. */
const char *sim_get(const char *sec, const char *key);
/* integer value (decimal or 0x hex), def when absent */
long sim_int(const char *sec, const char *key, long def);
/* the idx-th comma-separated integer of a value, def when absent */
long sim_list(const char *sec, const char *key, int idx, long def);
/* keep a value in the state file */
void sim_set(const char *sec, const char *key, const char *fmt, ...);
/* append one line to the call log */
void sim_log(const char *fmt, ...);
#endif
