/* Stand-in, not Windows code: user32's FindWindow and SendMessage as QuavaLor calls them. There are
 * no windows on this machine: FindWindow finds none, and SendMessage reaches none. Both calls are
 * written to the call log (see sim.h). */
#include "sim.h"
#include <stddef.h>

void *FindWindow(const char *cls, const char *name)
{
    sim_log("FindWindow class=%s name=%s", cls ? cls : "(null)", name ? name : "(null)");
    return NULL;
}

int SendMessage(void *hwnd, int msg, void *wparam, void *lparam)
{
    sim_log("SendMessage hwnd=%p msg=0x%x wparam=%p lparam=%p", hwnd, msg, wparam, lparam);
    return 0;
}
