/// <summary>
/// The material slots of a miniature's card mesh (see MeshFactory.CardFrontIndex and CardBackIndex).
/// </summary>
public enum eMaterial
{
    MinaturePNG = MeshFactory.CardFrontIndex,
    MinaturePNGBack = MeshFactory.CardBackIndex,
}
