/*
 * Base screen controller paired with a View: it builds its model by type name, refreshes the
 * view's language when activated, and applies the orientation layout once immediately and again
 * one second later through a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

    public class Controller : MonoBehaviour
    {
        public View MyView;
        protected Model _myData;
      
        public void Start()
        {
            OnOrientationChange();
        }
        //モデルを生成
        public virtual void CreateModel(string modelName)
        {
            // Resolves a type named modelName plus "Model", so "Title" gives TitleModel, and
            // creates it with its parameterless constructor.
            _myData = (Model)Activator.CreateInstance(Type.GetType(modelName + "Model"));
        }
        //ここにコントローラーが表示された時の処理を入れる
        public virtual void OnActive()
        {
            OnOrientationChange();
            // Pushes the current language table and index from VersionSelect to the view.
            MyView.UpdateLang(VersionSelect.Instance.GetLangContext(), VersionSelect.Instance.GetLangIndex());
        }
        public virtual void OnOrientationChange()
        {
            OrientationCheck();
            StartCoroutine(OrientationChangeBuffer());
        }
        public virtual IEnumerator OrientationChangeBuffer()
        {
            yield return new WaitForSeconds (1);
            OrientationCheck();
        }
        /// <summary>
        /// When both layouts are assigned, Landscape is shown and Portrait hidden whatever the
        /// device orientation.
        /// </summary>
        public virtual void OrientationCheck()
        {
            if(MyView.Portrait != null && MyView.Landscape != null)
            {
                MyView.Portrait.gameObject.SetActive(false);
                MyView.Landscape.gameObject.SetActive(true);
            }
        }
    }
