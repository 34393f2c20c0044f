/* Stand-in for Windows' user32.dll: only GetAsyncKeyState, which KinViewer calls for VK_CONTROL
   and VK_SHIFT. It answers from the X server's keyboard state (XQueryKeymap) and is mapped for
   Mono by the dllmap in App.config. */
#include <X11/Xlib.h>
#include <X11/keysym.h>

#define VK_SHIFT   0x10
#define VK_CONTROL 0x11

static Display *s_pDisplay;

static int KeyDown(const char *acKeys, KeySym keysym)
{
    KeyCode code = XKeysymToKeycode(s_pDisplay, keysym);
    return code != 0 && (acKeys[code / 8] & (1 << (code % 8))) != 0;
}

/* Sets the sign bit (0x8000) while either key of the kind asked for is down. */
short GetAsyncKeyState(int iVirtualKey)
{
    char acKeys[32];
    KeySym left, right;

    if (iVirtualKey == VK_SHIFT)
    {
        left = XK_Shift_L;
        right = XK_Shift_R;
    }
    else if (iVirtualKey == VK_CONTROL)
    {
        left = XK_Control_L;
        right = XK_Control_R;
    }
    else
        return 0;
    if (s_pDisplay == NULL && (s_pDisplay = XOpenDisplay(NULL)) == NULL)
        return 0;
    XQueryKeymap(s_pDisplay, acKeys);
    return (KeyDown(acKeys, left) || KeyDown(acKeys, right)) ? (short)0x8000 : 0;
}
