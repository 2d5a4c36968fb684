/* Stand-in for the Windows desktop (user32.dll), built into libuser32.so beside the exe. */
