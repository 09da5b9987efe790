/*
 * Difficulty byte of a custom weapon file (version 6 and later); no member is named by the code.
 */
enum Difficulty : byte
{
}
