/*
 * Lazily creates one shared runner holding the default test storyboard and advances that
 * storyboard one tick per Update call.
 */
using UnityEngine;

namespace Belvevik.Kotr.Test
{
    public class DigitClientTestRunner
    {
        private static DigitClientTestRunner _instance;

        private TestStoryboard _testStory;

        public static DigitClientTestRunner Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DigitClientTestRunner();
                    _instance._testStory = TestStoryRepertoire.GetDefaultTestStory();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The storyboard refuses ticks within 0.25 s of its last run, so calling this every frame
        /// runs at most one step per quarter second.
        /// </summary>
        public void Update()
        {
            _testStory.Tick();
        }
    }
}
