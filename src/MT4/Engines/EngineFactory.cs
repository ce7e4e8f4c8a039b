/*
 * Lazily fills a static Hashtable of engines keyed by target language and returns the one for the
 * requested target. LoadEngines registers a single Mql4Engine under its TargetLanguage, and any
 * exception is logged and turns into a null result.
 */
using System.Collections;
using BLL;
using BLL.Engines;

namespace MT4.Engines
{
    public static class EngineFactory
    {
        private static Hashtable _engineTable = new Hashtable();

        public static iNativeCodeEngineBase GetNativeCodeEngine(string target)
        {
            try
            {
                if (!_engineTable.ContainsKey(target)) LoadEngines();
                // A target that is still missing after loading makes the indexer give null, which
                // the cast passes on.
                return _engineTable[target] as iNativeCodeEngineBase;
            }
            catch (System.Exception ex)
            {
                Utils.Log(ex);
            }
            return null;
        }

        private static void LoadEngines()
        {
            iNativeCodeEngineBase engine = new Mql4Engine();
            _engineTable[engine.TargetLanguage] = engine;
        }
    }
}
