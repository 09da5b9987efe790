// The input device in use: a gamepad (0-3, cast to PlayerIndex), keyboard and mouse, or none.
internal enum InputMode {
    KeyboardMouse = 4,
    Lost = 5
}
