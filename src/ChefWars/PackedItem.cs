/*
 * Holds an id string together with a Sprite, both set by the constructor.
 */
using UnityEngine;

namespace ChefWars{
	public class PackedItem{
		public string id;
		public Sprite sprite;

		public PackedItem(string id, Sprite sprite){
			this.id = id;
			this.sprite = sprite;
		}
	}
}
