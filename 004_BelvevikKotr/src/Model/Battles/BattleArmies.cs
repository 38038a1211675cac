/*
 * Pairs an integer Core value with an Aux string, and the constructor sets both.
 */
namespace Belvevik.Kotr.Model.Battles {
    public class BattleArmies {
        private string _aux;

        public BattleArmies(int core, string aux) {
            Core = core;
            Aux = aux;
        }

        public int Core { get; protected set; }
        protected string Aux { set { _aux = value; } }
    }
}
