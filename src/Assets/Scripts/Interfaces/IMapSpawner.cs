/*
 * Sends map and fog-of-war changes outward through Photon. Methods ending in Elsewhere take no
 * recipient. Methods ending in ToPlayer name one PhotonPlayer. Not every Elsewhere call has a
 * ToPlayer counterpart: hiding a grid and revealing all or areas have none. Map spawning takes the
 * same ReplaceMapEventArgs in both forms.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IMapSpawner
{
	void FogOfWarHideAllElsewhere();
	void FogOfWarHideAllToPlayer(PhotonPlayer player);
	void FogOfWarHideGridElsewhere(Vector3 position);
	
	void FogOfWarRevealAllElsewhere();
	void FogOfWarRevealAreasElsewhere(List<Rect> areas);
	void FogOfWarRevealGridElsewhere(Vector3 position);
	void FogOfWarRevealGridsElsewhere(Vector3[] positions);
	void FogOfWarRevealRegionsElsewhere(Regions regions);

	void FogOfWarRevealGridToPlayer(Vector3 position, PhotonPlayer player);
	void FogOfWarRevealGridsToPlayer(Vector3[] positions, PhotonPlayer player);
	void FogOfWarRevealRegionsToPlayer(Regions regions, PhotonPlayer player);

	void SpawnMapElsewhere(ReplaceMapEventArgs rm);
	void SpawnMapToPlayer(ReplaceMapEventArgs rm, PhotonPlayer player);
}
