/* Stand-in for Windows' user32.dll and shell32.dll, built into libuser32.so and libshell32.so, where Mono
   finds them for the add-in's DllImports: FindWindow, SendMessage (WM_COPYDATA) and ShellExecute.
   A window here is a Unix socket in the abstract namespace named by the window's title; its program
   reads the message and answers it with an int. */
#include <spawn.h>
#include <stddef.h>
#include <stdio.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/un.h>
#include <unistd.h>

typedef struct { void *dwData; int cbData; void *lpData; } COPYDATASTRUCT;
extern char **environ;

/* The handle is a copy of the title, which SendMessage connects to. */
void *FindWindow(const char *className, const char *title)
{
  char line[512], name[300];
  size_t length = (size_t)snprintf(name, sizeof name, " @%s\n", title);
  void *window = NULL;
  FILE *sockets = fopen("/proc/net/unix", "r");
  while (sockets && !window && fgets(line, sizeof line, sockets))
    if (strlen(line) >= length && !strcmp(line + strlen(line) - length, name))
      window = strdup(title);
  if (sockets)
    fclose(sockets);
  return window;
}

int SendMessage(const char *window, unsigned msg, int wParam, COPYDATASTRUCT *data)
{
  struct sockaddr_un address = { AF_UNIX };
  int answer = 0, fd = socket(AF_UNIX, SOCK_STREAM, 0);
  strncpy(address.sun_path + 1, window, sizeof address.sun_path - 2);
  if (!connect(fd, (struct sockaddr *)&address, offsetof(struct sockaddr_un, sun_path) + 1 + strlen(window))
      && write(fd, &msg, 4) == 4 && write(fd, &data->dwData, 8) == 8 && write(fd, &data->cbData, 4) == 4
      && write(fd, data->lpData, data->cbData) == data->cbData)
    recv(fd, &answer, 4, MSG_WAITALL);
  close(fd);
  return answer;
}

/* Starts the file without waiting; above 32 when it started, 2 (file not found) when it did not. */
long ShellExecute(void *hwnd, const char *operation, const char *file, const char *parameters,
                  const char *directory, int show)
{
  pid_t pid;
  char *argv[] = { (char *)file, (char *)parameters, NULL };
  return posix_spawn(&pid, file, NULL, NULL, argv, environ) ? 2 : 42;
}
