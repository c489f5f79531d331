/*
 * Names four content kinds: gif, video, image and model.
 */
namespace ArLib
{
  public enum TypeUrl
  {
    Gif,
    Video,
    Image,
    Model
  }
}
