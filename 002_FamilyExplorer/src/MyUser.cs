/*
 * Plain data holder for a user: an id, name, password, role and five permission flags. Each is a
 * get/set property over a private field, with no checks. Nothing is loaded or saved here; until
 * set, the ints read 0, the strings read null and the flags read false.
 */
using System.Windows.Forms;

using System.Runtime.CompilerServices;


namespace FamilyExplorer

{
 /// <summary>

 /// User 的摘要说明。

 /// </summary>

 public class MyUser

 {





  public MyUser(){}

  public int Id{ 

    

   get{ return mid;}

   set{ mid = value;}

 

  }



  public string UserName{

   get{return mname;}

   set{mname = value;}

  }



  public string Pwd{

   get{return mpwd;}

   set{mpwd=value;}

  }





  public int Role{

   get{return mrole;}

   set{mrole = value;}

  }



  /// <summary>
  /// The At_ flags are independent of each other; nothing here ties them to Role.
  /// </summary>
  public bool At_DownLoad{

   get{return m_DownLoad;}

   set{m_DownLoad=value;}

  }



  public bool At_Upload{



   get{return m_Upload;}

   set{m_Upload=value;}

  }



  public bool At_Brouse{



   get{return m_Brouse;}

   set{m_Brouse=value;}

  }



  public bool At_Edit{



   get{return m_Edit;}

   set{m_Edit=value;}

  }



   

  public bool At_Delete{

   get{return m_Delete;}

   set{m_Delete=value;}

 

  }



  



  private int mid;

  private string mname;

  private string mpwd;

  private int mrole;



  private bool m_DownLoad;

  private bool m_Upload;

  private bool m_Brouse;

  private bool m_Edit;

  private bool m_Delete;



 }



}
