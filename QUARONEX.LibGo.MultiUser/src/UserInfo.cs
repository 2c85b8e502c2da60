/*
 * Serializes and deserializes the details one user shares with the others. WriteTo and ReadFrom
 * walk the same seven fields in the same order. Because the reader pulls values by position with
 * no field tags, the two methods must stay in step. For example, swapping HeadModel and
 * LeftHandModel in only one of them would swap the two models on the receiving side.
 */
using LiteNetLib.Utils;

namespace QUARONEX.LibGo.MultiUser
{
  /// <summary>
  /// Information about a MultiUser user.
  /// </summary>
  public class UserInfo
  {
    /// <summary>
    /// The unique ID allocated to the user by the View3D MultiUser server.
    /// This ID will be a number between 1 and MaxUserCount.
    /// </summary>
    public byte UserId;

    /// <summary>
    /// The user's name.
    /// </summary>
    public string UserName;

    /// <summary>
    /// The head (3D) model (may be null).
    /// </summary>
    public string HeadModel;

    /// <summary>
    /// The left hand (3D) model (may be null).
    /// </summary>
    public string LeftHandModel;

    /// <summary>
    /// The right hand (3D) model (may be null).
    /// </summary>
    public string RightHandModel;

    /// <summary>
    /// The project name.
    /// </summary>
    public string ProjectName;

    /// <summary>
    /// A WKT string identifying the spatial reference.
    /// </summary>
    public string SpatRefWkt;


    /// <summary>
    /// Writes this instance of the class.
    /// </summary>
    /// <param name="writer">the NetDataWriter to write to</param>
    public void WriteTo(NetDataWriter writer)
    {
      // The order here (ID byte, then six strings) is the wire layout that ReadFrom expects, and
      // the server relays these bytes unchanged to other clients.
      writer.Put(this.UserId);
      writer.Put(this.UserName);
      writer.Put(this.HeadModel);
      writer.Put(this.LeftHandModel);
      writer.Put(this.RightHandModel);
      writer.Put(this.ProjectName);
      writer.Put(this.SpatRefWkt);
    }

    /// <summary>
    /// Reads from the specified NetDataReader.
    /// </summary>
    /// <param name="reader">the NetDataReader to read from</param>
    public void ReadFrom(NetDataReader reader)
    {
      // This overwrites every field, including UserId, with whatever the sender wrote, so an
      // instance that is reused takes on the new values.
      this.UserId = reader.GetByte();
      this.UserName = reader.GetString();
      this.HeadModel = reader.GetString();
      this.LeftHandModel = reader.GetString();
      this.RightHandModel = reader.GetString();
      this.ProjectName = reader.GetString();
      this.SpatRefWkt = reader.GetString();
    }
  }
}
