// Page (category) of a key binding in the key binding menu.
internal enum EventIds {
    XYZ_Shoot,
    XYZ_Build,
    XYZ_Menu
}
