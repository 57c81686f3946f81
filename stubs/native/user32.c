/* Stand-in for the Windows API (user32 part). Window messages are carried to the managed side
   (stubs/WindowMessages.cs registers its handler when the program loads), which hands them to the
   Mono Windows Forms control that owns the window handle. */
#include <stdint.h>

typedef intptr_t (*message_handler)(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam);
static message_handler handler;

void WinApiSetMessageHandler(message_handler h) { handler = h; }

intptr_t SendMessage(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
  return handler ? handler(hwnd, msg, wparam, lparam) : 0;
}
intptr_t SendMessageA(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam) __attribute__((alias("SendMessage")));
intptr_t SendMessageW(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam) __attribute__((alias("SendMessage")));
int PostMessage(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
  SendMessage(hwnd, msg, wparam, lparam);
  return 1;
}
