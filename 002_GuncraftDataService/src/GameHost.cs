/*
 * Declares a lifecycle contract: initialize, load and unload content, per-frame update and draw
 * taking XNA GameTime, and reset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal interface GameHost
{
    void Initialize();
    void Update(Microsoft.Xna.Framework.GameTime gameTime);
    void Draw(Microsoft.Xna.Framework.GameTime gameTime);
    void LoadContent();
    void UnloadContent();
    void Reset();
    void GenerateChunks();
}
