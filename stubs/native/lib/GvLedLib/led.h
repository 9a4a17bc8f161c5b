/* Stand-in, not vendor code: shared helpers of the lighting library stand-in (lib/GvLedLib).
 * A lighting device is one id of [leds] ids= in the simulated hardware (sim.h); its own
 * section there, and its kept state, is "led.0x<ID>" (hex, upper case). */
#ifndef GVLED_H
#define GVLED_H
#include <stddef.h>

#define GVLED_MAX_DEVICES 100 /* the callers' device-id array */
#define GVLED_ERR_DEVICE 1    /* no such device */

/* 1 when id is a connected lighting device; sec gets its section name */
int led_find(int id, char *sec, size_t n);
/* keeps fields ("name=value ...") as the device's last call of func (state key func)
 * and logs "func id=0x<ID> fields" */
void led_record(const char *sec, int id, const char *func, const char *fields);
#endif
