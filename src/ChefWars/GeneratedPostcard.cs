/*
 * Pairs a Postcard with an integer success chance; the constructor stores both in public, mutable
 * fields.
 */
namespace ChefWars {
    public class GeneratedPostcard {
        public Postcard postcard;
        public int successChance;
        public GeneratedPostcard(Postcard postcard, int successChance) {
            this.postcard = postcard;
            this.successChance = successChance;
        }
    }
}
