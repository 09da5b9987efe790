/*
 * Builds a static string once, on first use of the type, by turning each byte of a fixed array
 * into a character offset from 'a'.
 */
using System;

namespace WeldaVo.Guncraft.WebServices {
    /// <summary>
    /// client seed for database
    /// </summary>
    struct HashSeed {
        static internal String Value = "";

        static HashSeed() {
            //generate a salt value
            byte[] hashVal = { 0, 0, 0, 0, 0, 0, 0, 0 };

            foreach(byte val in hashVal) {
               // Each byte shifts 'a'; a byte of 2 would append 'c'.
               Value += (char)('a' + val);
            }
        }
    }
}
