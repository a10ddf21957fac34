/* Stand-in for the optimizer program that the add-in starts, not that program: started with /SHELL, it
   opens the window "TDGPPTCopyDataForm" (a Unix socket, as stubs/native/windows.c reaches it), takes one
   WM_COPYDATA, writes the bytes it received unchanged to standard output and to the file "received"
   beside itself, answers 1, closes its window and exits. */
#include <stddef.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/un.h>
#include <unistd.h>

int main(int argc, char **argv)
{
  const char *title = "TDGPPTCopyDataForm";
  struct sockaddr_un address = { AF_UNIX };
  unsigned msg;
  long long dwData;
  int size, answer = 1, window = socket(AF_UNIX, SOCK_STREAM, 0), sender;
  char path[4096];
  ssize_t length = readlink("/proc/self/exe", path, sizeof path - 16);
  if (argc < 2 || strcmp(argv[1], "/SHELL") || length < 0)
    return 1;
  strcpy(address.sun_path + 1, title);
  if (bind(window, (struct sockaddr *)&address, offsetof(struct sockaddr_un, sun_path) + 1 + strlen(title))
      || listen(window, 1) || (sender = accept(window, NULL, NULL)) < 0
      || recv(sender, &msg, 4, MSG_WAITALL) != 4 || recv(sender, &dwData, 8, MSG_WAITALL) != 8
      || recv(sender, &size, 4, MSG_WAITALL) != 4)
    return 1;
  char *data = malloc(size);
  if (recv(sender, data, size, MSG_WAITALL) != size)
    return 1;
  fwrite(data, 1, size, stdout);
  fflush(stdout);
  path[length] = '\0';
  strcpy(strrchr(path, '/') + 1, "received");
  FILE *received = fopen(path, "wb");
  fwrite(data, 1, size, received);
  fclose(received);
  write(sender, &answer, 4);
  close(sender);
  close(window);
  return 0;
}
