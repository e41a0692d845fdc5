// A stand-in for the XNA Framework's Game: no window. Run calls Initialize, then Update and Draw
// with a fixed step of 1/60 s until Exit is called.
using System;
using Microsoft.Xna.Framework.Content;

namespace Microsoft.Xna.Framework
{
    public class Game
    {
        private GameServiceContainer mServices = new GameServiceContainer();
        private ContentManager mContent;
        private bool mExiting;

        public Game()
        {
            mContent = new ContentManager(mServices);
        }

        public GameServiceContainer Services { get { return mServices; } }
        public ContentManager Content { get { return mContent; } }

        protected virtual void Initialize() { }
        protected virtual void Update(GameTime gameTime) { }
        protected virtual void Draw(GameTime gameTime) { }

        public void Run()
        {
            Initialize();
            TimeSpan step = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
            TimeSpan total = TimeSpan.Zero;
            while (!mExiting)
            {
                total += step;
                GameTime gameTime = new GameTime(total, step, total, step);
                Update(gameTime);
                Draw(gameTime);
            }
        }

        public void Exit()
        {
            mExiting = true;
        }
    }
}
